<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="RtgsWeb.Login" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1">
    <title>RTGS Login</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1><asp:Label ID="labelBankName" runat="server" /></h1>
        <asp:Panel ID="NotHead" runat="server">
            <h3>Notice</h3>
        </asp:Panel>
        <asp:Label ID="Notice" runat="server" />
        <asp:Login ID="LoginUser" runat="server" OnAuthenticate="LoginUser_Authenticate"
            DisplayRememberMe="false" TitleText="Log In">
        </asp:Login>
        <p>
            <a id="linkChPass" runat="server" href="~/ChPass.aspx">Change password</a>
        </p>
        <p>
            <asp:Label ID="LabelMessage" runat="server" />
        </p>
    </form>
</body>
</html>
