<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="UnAuthorized.aspx.cs" Inherits="RtgsWeb.UnAuthorized" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Access refused</h2>
    <p><asp:Label ID="message" runat="server" /></p>
    <p><a id="linkChPass" runat="server" href="~/ChPass.aspx">Change password</a></p>
</asp:Content>
