<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="MessageBank.aspx.cs" Inherits="RtgsWeb.Message.MessageBank" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Messages with other banks</h2>
    <div id="divAdminSearch" runat="server">
        From (dd/MM/yyyy):
        <asp:TextBox ID="tbStartDate" runat="server" />
        <ajaxToolkit:CalendarExtender ID="clStartDate" runat="server" TargetControlID="tbStartDate" />
        <asp:Image ID="imStartDate" runat="server" AlternateText="Calendar" />
        To:
        <asp:TextBox ID="tbEndDate" runat="server" />
        <ajaxToolkit:CalendarExtender ID="clEndDate" runat="server" TargetControlID="tbEndDate" />
        <asp:Image ID="imEndDate" runat="server" AlternateText="Calendar" />
        <asp:Button ID="btShow" runat="server" Text="Show" OnClick="btShow_Click" />
    </div>
    <p><asp:Label ID="lbMessageInfo" runat="server" /></p>
    <div id="divbatch" runat="server">
        <asp:GridView ID="gvbatch" runat="server" AutoGenerateColumns="true" />
    </div>
    <div id="divnobatch" runat="server">
        <asp:Label ID="bnotfound" runat="server" Text="No message found." />
    </div>
    <fieldset>
        <legend>Send a message</legend>
        Bank: <asp:DropDownList ID="DropDownListBank" runat="server" DataTextField="BankName" DataValueField="BankCode" />
        <br />
        <asp:TextBox ID="tbMessage" runat="server" TextMode="MultiLine" Rows="6" Columns="60" />
        <br />
        <asp:Button ID="Button1" runat="server" Text="Send" OnClick="btSend_Click" />
    </fieldset>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
</asp:Content>
