<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="ServiceTest.aspx.cs" Inherits="RtgsWeb.Admin.ServiceTest" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Core banking account look-up</h2>
    Account: <asp:TextBox ID="tbSenderAcc" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="Get info" OnClick="OnClickGetInfo" />
    <p><asp:Label ID="labelName" runat="server" /></p>
</asp:Content>
