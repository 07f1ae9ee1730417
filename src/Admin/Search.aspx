<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Search.aspx.cs" Inherits="RtgsWeb.Admin.Search" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Search transactions</h2>
    <table>
        <tr>
            <td>Type</td>
            <td>
                <asp:DropDownList ID="ddlType" runat="server">
                    <asp:ListItem Value="0" Text="Outward" />
                    <asp:ListItem Value="1" Text="Outward return" />
                    <asp:ListItem Value="2" Text="Outward ILF" />
                    <asp:ListItem Value="10" Text="Inward credit" />
                    <asp:ListItem Value="11" Text="Inward direct debit" />
                </asp:DropDownList>
            </td>
        </tr>
        <tr>
            <td>Date from (dd/MM/yyyy)</td>
            <td>
                <asp:TextBox ID="tbsettDate" runat="server" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" />
                <asp:Image ID="Image1" runat="server" AlternateText="Calendar" />
                to
                <asp:TextBox ID="tbDateTo" runat="server" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="tbDateTo" />
                <asp:Image ID="Image2" runat="server" AlternateText="Calendar" />
            </td>
        </tr>
        <tr>
            <td>Bank</td>
            <td><asp:DropDownList ID="ddlBanks" runat="server" AppendDataBoundItems="true" /></td>
        </tr>
        <tr>
            <td>Amount from</td>
            <td><asp:TextBox ID="tbAmntFrom" runat="server" /> to <asp:TextBox ID="tbAmntTo" runat="server" /></td>
        </tr>
        <tr>
            <td>Sender name / account</td>
            <td><asp:TextBox ID="tbSendName" runat="server" /> <asp:TextBox ID="tbSendAcc" runat="server" /></td>
        </tr>
        <tr>
            <td>Receiver name / account</td>
            <td><asp:TextBox ID="tbRecvName" runat="server" /> <asp:TextBox ID="tbRecvAcc" runat="server" /></td>
        </tr>
        <tr>
            <td></td>
            <td>
                <asp:Button ID="BtnSearch" runat="server" Text="Search" OnClick="BtnSearch_Click" />
                <asp:Button ID="BtnClear" runat="server" Text="Clear" OnClick="BtnClear_Click" />
            </td>
        </tr>
    </table>
    <asp:GridView ID="gvItems" runat="server" AutoGenerateColumns="true" AllowPaging="true" PageSize="20"
        OnPageIndexChanging="gvItems_PageIndexChanging" />
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
</asp:Content>
