<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="UserLockedManag.aspx.cs" Inherits="RtgsWeb.Admin.UserLockedManag" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Locked users</h2>
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    User name or employee code:
    <asp:TextBox ID="tbUserName" runat="server" />
    <asp:Button ID="ButtonGetUser" runat="server" Text="Find" OnClick="ButtonGetUser_Click" />
    <input type="hidden" id="inputUserId" runat="server" value="0" />
    <div id="dvUserInfo" runat="server" style="display:none">
        <asp:Label ID="lbName" runat="server" />
        <asp:Button ID="btnUnlock" runat="server" Text="Unlock" OnClick="btnUnlock_OnClick" />
    </div>
</asp:Content>
