<%@ Page Title="Outward Item" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="EditItem170.aspx.cs" Inherits="RtgsWeb.Outward.EditItem170" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:HiddenField ID="hfEdrOutId" runat="server" />
    <h2>Outward Item (Customer)</h2>
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <table>
        <tr>
            <td>Settlement Date</td>
            <td>
                <asp:TextBox ID="tbsettDate" runat="server" />
            </td>
        </tr>
        <tr>
            <td>Sender Account</td>
            <td>
                <asp:TextBox ID="tbSenderAcc" runat="server" />
                <asp:Button ID="btnGetInfo" runat="server" Text="Get Info" OnClick="OnClickGetInfo" CausesValidation="false" />
            </td>
        </tr>
        <tr>
            <td>Sender Name</td>
            <td><asp:Panel ID="panelSenderName" runat="server"><asp:TextBox ID="tbSenderName" runat="server" /></asp:Panel></td>
        </tr>
        <tr>
            <td>Balance</td>
            <td><asp:Label ID="labelBalance" runat="server" /></td>
        </tr>
        <tr>
            <td>Mobile No</td>
            <td><asp:Label ID="lbMobileNo" runat="server" /></td>
        </tr>
        <tr>
            <td>Sender E-mail</td>
            <td><asp:TextBox ID="tbSenderEmail" runat="server" /></td>
        </tr>
        <tr>
            <td>Amount</td>
            <td>
                <asp:TextBox ID="tbAmount" runat="server" />
                <asp:DropDownList ID="ddlCurrency" runat="server" />
            </td>
        </tr>
        <tr>
            <td>Priority</td>
            <td>
                <asp:DropDownList ID="ddlPriority" runat="server">
                    <asp:ListItem Value="0011">High</asp:ListItem>
                    <asp:ListItem Value="0030" Selected="True">Normal</asp:ListItem>
                    <asp:ListItem Value="0098">Low</asp:ListItem>
                </asp:DropDownList>
            </td>
        </tr>
        <tr>
            <td>Purpose</td>
            <td><asp:TextBox ID="txtPurpose" runat="server" /></td>
        </tr>
        <tr>
            <td colspan="2">Receiver</td>
        </tr>
        <tr>
            <td>Bank</td>
            <td><asp:DropDownList ID="DropDownListBank" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListBank_SelectedIndexChanged" /></td>
        </tr>
        <tr>
            <td>Branch</td>
            <td><asp:DropDownList ID="DropDownListBranch" runat="server" DataTextField="BranchName" DataValueField="RoutingNo" /></td>
        </tr>
        <tr>
            <td>Receiver Account</td>
            <td><asp:TextBox ID="tbRcvAccountNum" runat="server" /></td>
        </tr>
        <tr>
            <td>Receiver Name</td>
            <td><asp:Panel ID="panelRecvName" runat="server"><asp:TextBox ID="tbRcvName" runat="server" /></asp:Panel></td>
        </tr>
        <tr>
            <td>Receiver E-mail</td>
            <td><asp:TextBox ID="tbReceiverEmail" runat="server" /></td>
        </tr>
    </table>
    <asp:Button ID="btCreateItem" runat="server" Text="Save" OnClick="btCreateItem_Click" />
    <asp:Button ID="btnDeleteItem" runat="server" Text="Delete" OnClick="btDeleteItem_Click" Visible="false" />
</asp:Content>
