<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ChPass.aspx.cs" Inherits="RtgsWeb.ChPass" %>
<!DOCTYPE html>
<html>
<head>
    <title>Change Password</title>
</head>
<body>
    <form id="Form1" runat="server">
        <h2>Change Password</h2>
        <p><asp:Label ID="lbMessage" runat="server" /></p>
        <table>
            <tr>
                <td>User name</td>
                <td><asp:TextBox ID="txtUserName" runat="server" /></td>
            </tr>
            <tr>
                <td>Current password</td>
                <td><asp:TextBox ID="TextBoxCurrent" runat="server" TextMode="Password" /></td>
            </tr>
            <tr>
                <td>New password</td>
                <td><asp:TextBox ID="TextBoxNew1" runat="server" TextMode="Password" /></td>
            </tr>
            <tr>
                <td>Confirm new password</td>
                <td><asp:TextBox ID="TextBoxNew2" runat="server" TextMode="Password" /></td>
            </tr>
            <tr>
                <td></td>
                <td><asp:Button ID="ButtonChange" runat="server" Text="Change" OnClick="ButtonChange_Click" /></td>
            </tr>
        </table>
        <asp:Panel ID="PanelError" runat="server" Visible="false">
            <asp:Label ID="labelResult" runat="server" />
        </asp:Panel>
        <p><a href="/Login.aspx">Login</a></p>
    </form>
</body>
</html>
