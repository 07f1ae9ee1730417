<%@ Page Title="ILF Return" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="LiquidityReturn.aspx.cs" Inherits="RtgsWeb.Outward.LiquidityReturn" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:HiddenField ID="hfEdrOutId" runat="server" />
    <h2><asp:Label ID="Label1" runat="server" Text="ILF Return" /></h2>
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <table>
        <tr>
            <td>Currency</td>
            <td><asp:DropDownList ID="ddlCurrency" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCurrency_OnSelectedIndexChanged" /></td>
        </tr>
        <tr>
            <td>Settlement Date</td>
            <td><asp:Label ID="labelSettDate" runat="server" /></td>
        </tr>
        <tr>
            <td>Settlement Account</td>
            <td><asp:TextBox ID="tbSenderAcc" runat="server" /></td>
        </tr>
        <tr>
            <td>ILF Account</td>
            <td><asp:TextBox ID="tbRcvAccountNum" runat="server" /></td>
        </tr>
        <tr>
            <td>Pending ILF</td>
            <td><asp:Label ID="labelAmountPending" runat="server" /></td>
        </tr>
        <tr>
            <td>Amount</td>
            <td><asp:TextBox ID="tbAmount" runat="server" /> <asp:Label ID="labelAmountWord" runat="server" /></td>
        </tr>
    </table>
    <asp:Button ID="btCreateItem" runat="server" Text="Save" OnClick="btCreateItem_Click" />
</asp:Content>
