<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="BusinessDay.aspx.cs" Inherits="RtgsWeb.Message.BusinessDay" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Business day</h2>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <asp:Button ID="btSend" runat="server" Text="Send business day request" OnClick="btSend_Click" />
    <asp:Button ID="btShow" runat="server" Text="Show today's responses" OnClick="btShow_Click" />
    <div id="divbatch" runat="server">
        <asp:GridView ID="gvbatch" runat="server" AutoGenerateColumns="true" />
    </div>
    <div id="divnobatch" runat="server">
        <asp:Label ID="bnotfound" runat="server" />
    </div>
</asp:Content>
