<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Logout.aspx.cs" Inherits="RtgsWeb.Logout" %>
<!DOCTYPE html>
<html>
<head>
    <title>Logout</title>
</head>
<body>
    <form id="form1" runat="server">
        <a href="/Login.aspx">Login</a>
    </form>
</body>
</html>
