<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="EFT_Proj.Account.Login" %>
<!DOCTYPE html>
<html>
<head>
    <title>Log In</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>Log In</h2>
        <p>
            <asp:HyperLink ID="RegisterHyperLink" runat="server" EnableViewState="false">Register</asp:HyperLink>
            if you don't have an account.
        </p>
        <asp:Login ID="LoginUser" runat="server" EnableViewState="false">
        </asp:Login>
    </form>
</body>
</html>
