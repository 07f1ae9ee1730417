<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Help.aspx.cs" Inherits="RtgsWeb.Help.Help" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Help</h2>
    <p>Outward: makers enter payments, checkers approve them, senders release them to RTGS.</p>
    <p>Inward: items received from RTGS are checked, posted to the core banking system or returned.</p>
</asp:Content>
