<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Sign.aspx.cs" Inherits="RtgsWeb.Test.Sign" %>
<!DOCTYPE html>
<html>
<head>
    <title>Sign test</title>
</head>
<body>
    <form id="form1" runat="server">
        Signature length: <asp:Label ID="label" runat="server" />
    </form>
</body>
</html>
