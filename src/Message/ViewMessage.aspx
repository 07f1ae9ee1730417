<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="ViewMessage.aspx.cs" Inherits="RtgsWeb.Message.ViewMessage" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Messages</h2>
    <div id="divAdminSearch" runat="server">
        From (dd/MM/yyyy):
        <asp:TextBox ID="tbStartDate" runat="server" />
        <ajaxToolkit:CalendarExtender ID="clStartDate" runat="server" TargetControlID="tbStartDate" />
        <asp:Image ID="imStartDate" runat="server" AlternateText="Calendar" />
        To:
        <asp:TextBox ID="tbEndDate" runat="server" />
        <ajaxToolkit:CalendarExtender ID="clEndDate" runat="server" TargetControlID="tbEndDate" />
        <asp:Image ID="imEndDate" runat="server" AlternateText="Calendar" />
        <div id="dvBranchList" runat="server" visible="false">
            Branch: <asp:DropDownList ID="ddlbranchlist" runat="server" />
        </div>
        <asp:Button ID="btShow" runat="server" Text="Show" OnClick="btShow_Click" />
    </div>
    <p><asp:Label ID="lbMessageInfo" runat="server" /></p>
    <div id="divbatch" runat="server">
        <asp:GridView ID="gvbatch" runat="server" AutoGenerateColumns="false" OnRowDataBound="gvbatch_RowDataBound">
            <Columns>
                <asp:BoundField DataField="CreationDate" HeaderText="Date" DataFormatString="{0:dd-MM-yyyy HH:mm}" />
                <asp:BoundField DataField="Subject" HeaderText="Subject" />
                <asp:BoundField DataField="Message" HeaderText="Message" />
                <asp:TemplateField HeaderText="Save">
                    <ItemTemplate>
                        <asp:HyperLink ID="hpSaveMessage" runat="server" Text="Download" Target="_blank" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </div>
    <div id="divnobatch" runat="server">
        <asp:Label ID="bnotfound" runat="server" Text="No message found." />
    </div>
</asp:Content>
