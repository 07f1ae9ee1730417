<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="CBSSetting.aspx.cs" Inherits="RtgsWeb.Admin.CBSSetting" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Core banking passwords</h2>
    <asp:Panel ID="messagePnl" runat="server">
        <asp:Label ID="messageLbl" runat="server" />
    </asp:Panel>
    <table>
        <tr>
            <td></td>
            <td><asp:Label ID="part1Lbl" runat="server" Text="Part 1" /></td>
            <td><asp:Label ID="part2Lbl" runat="server" Text="Part 2" /></td>
            <td></td>
        </tr>
        <tr>
            <td>Inputer</td>
            <td><asp:TextBox ID="InputerPass1" runat="server" TextMode="Password" /></td>
            <td><asp:TextBox ID="InputerPass2" runat="server" TextMode="Password" /></td>
            <td><asp:Button ID="InputerPassBtn" runat="server" Text="Save" OnClick="InputerPassBtn_Click" /></td>
        </tr>
        <tr>
            <td>Authorizer</td>
            <td><asp:TextBox ID="AuthorizerPass1" runat="server" TextMode="Password" /></td>
            <td><asp:TextBox ID="AuthorizerPass2" runat="server" TextMode="Password" /></td>
            <td><asp:Button ID="AuthorizerPassBtn" runat="server" Text="Save" OnClick="AuthorizerPassBtn_Click" /></td>
        </tr>
    </table>
</asp:Content>
