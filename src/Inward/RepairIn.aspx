<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="RepairIn.aspx.cs" Inherits="RtgsWeb.Inward.RepairIn" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Repair inward item</h2>
    <p>
        Item ID: <asp:TextBox ID="TextItemIdFind" runat="server" />
        <asp:Button ID="ButtonFind" runat="server" Text="Find" OnClick="ButtonFind_Click" />
    </p>
    <table>
        <tr><td>Item ID</td><td><asp:Label ID="LabelItemId" runat="server" /></td></tr>
        <tr><td>Transaction ID</td><td><asp:Label ID="LabelTraceNo" runat="server" /></td></tr>
        <tr><td>Amount</td><td><asp:Label ID="LabelAmount" runat="server" /></td></tr>
        <tr><td>Account</td><td><asp:Label ID="LabelAcc" runat="server" /></td></tr>
        <tr><td>Name</td><td><asp:Label ID="LabelName" runat="server" /></td></tr>
        <tr>
            <td>Settlement date (dd/MM/yyyy)</td>
            <td>
                <asp:TextBox ID="TextSettDate" runat="server" />
                <asp:Image ID="Image2" runat="server" AlternateText="Calendar" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="TextSettDate" />
                <asp:Button ID="ButtonSettDate" runat="server" Text="Change" OnClick="ButtonChange_Click" />
            </td>
        </tr>
        <tr>
            <td>Operating branch</td>
            <td>
                <asp:DropDownList ID="ddlOperBranch" runat="server" />
                <asp:Button ID="ButtonOperBranch" runat="server" Text="Change" OnClick="ButtonChange_Click" />
            </td>
        </tr>
        <tr>
            <td>Status</td>
            <td>
                <asp:DropDownList ID="ddlStatus" runat="server" />
                <asp:Button ID="ButtonStatus" runat="server" Text="Change" OnClick="ButtonChange_Click" />
            </td>
        </tr>
        <tr><td>File</td><td><asp:Label ID="LabelFileName" runat="server" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
</asp:Content>
