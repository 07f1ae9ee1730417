<%@ Page Title="Send by FTP" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="SendByFtp.aspx.cs" Inherits="RtgsWeb.Outward.SendByFtp" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Send Outward Files by FTP</h2>
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <p>XML files waiting: <asp:Label ID="lbXmlCount" runat="server" /></p>
    <asp:Button ID="btnRefresh" runat="server" Text="Refresh" OnClick="btnRefresh_Click" />
    <asp:Button ID="btnFtp" runat="server" Text="Test FTP" OnClick="btnFtp_Click" />
    <asp:Button ID="btnSendAll" runat="server" Text="Send All" OnClick="btnSendAll_Click" />
</asp:Content>
