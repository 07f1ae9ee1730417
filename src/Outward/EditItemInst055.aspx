<%@ Page Title="Outward Item (Bank)" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="EditItemInst055.aspx.cs" Inherits="RtgsWeb.Outward.EditItemInst055" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:HiddenField ID="hfEdrOutId" runat="server" />
    <h2><asp:Label ID="Label1" runat="server" Text="Outward Item (Bank to Bank)" /></h2>
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <table>
        <tr>
            <td>Settlement Date</td>
            <td>
                <asp:TextBox ID="tbsettDate" runat="server" />
                <asp:Image ID="Image1" runat="server" AlternateText="Calendar" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" />
            </td>
        </tr>
        <tr>
            <td>Currency</td>
            <td>
                <asp:DropDownList ID="ddlCurrency" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCurrency_OnSelectedIndexChanged" />
                <asp:CheckBox ID="cbMisc" runat="server" Text="Misc" AutoPostBack="true" OnCheckedChanged="cbMisc_OnCheckedChanged" />
            </td>
        </tr>
        <tr>
            <td>Receiving Bank</td>
            <td><asp:DropDownList ID="DropDownListBank" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListBank_OnSelectedIndexChanged" /></td>
        </tr>
        <tr>
            <td>Receiver Account</td>
            <td><asp:TextBox ID="tbRcvAccountNum" runat="server" /></td>
        </tr>
        <tr>
            <td>Receiver Routing No</td>
            <td><asp:TextBox ID="tbOtherRt" runat="server" /></td>
        </tr>
        <tr>
            <td>Amount</td>
            <td><asp:TextBox ID="tbAmount" runat="server" /> <asp:Label ID="labelAmountWord" runat="server" /></td>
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
            <td><asp:Label ID="label3" runat="server" Text="Purpose" /></td>
            <td><asp:TextBox ID="tbPurpose" runat="server" /></td>
        </tr>
    </table>
    <asp:Button ID="btCreateItem" runat="server" Text="Save" OnClick="btCreateItem_Click" />
    <asp:Button ID="btnDeleteItem" runat="server" Text="Delete" OnClick="btDeleteItem_Click" Visible="false" />
</asp:Content>
