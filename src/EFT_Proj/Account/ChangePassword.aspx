<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ChangePassword.aspx.cs" Inherits="EFT_Proj.Account.ChangePassword" %>
<!DOCTYPE html>
<html>
<head>
    <title>Change Password</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>Change Password</h2>
        <%-- Mono's ChangePassword does not follow SuccessPageUrl: its Continue button leads to the success page. --%>
        <asp:ChangePassword ID="ChangeUserPassword" runat="server" SuccessPageUrl="~/EFT_Proj/Account/ChangePasswordSuccess.aspx"
            ContinueDestinationPageUrl="~/EFT_Proj/Account/ChangePasswordSuccess.aspx">
        </asp:ChangePassword>
    </form>
</body>
</html>
