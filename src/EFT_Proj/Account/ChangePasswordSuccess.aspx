<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ChangePasswordSuccess.aspx.cs" Inherits="EFT_Proj.Account.ChangePasswordSuccess" %>
<!DOCTYPE html>
<html>
<head>
    <title>Change Password</title>
</head>
<body>
    <h2>Change Password</h2>
    <p>Your password has been changed successfully.</p>
</body>
</html>
