<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="ReportOutward.aspx.cs" Inherits="RtgsWeb.Report.ReportOutward" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Outward reports</h2>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <table>
        <tr>
            <td>Report</td>
            <td><asp:DropDownList ID="ddlReportName" runat="server" /></td>
        </tr>
        <tr>
            <td>Currency</td>
            <td><asp:DropDownList ID="ddlCurrency" runat="server" /></td>
        </tr>
        <tr>
            <td>Period</td>
            <td><asp:DropDownList ID="ddlDate" runat="server" /></td>
        </tr>
        <tr>
            <td>Custom from (dd/MM/yyyy)</td>
            <td>
                <asp:TextBox ID="tbFromDate" runat="server" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbFromDate" />
                <asp:Image ID="Image1" runat="server" AlternateText="Calendar" />
                to
                <asp:TextBox ID="tbToDate" runat="server" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="tbToDate" />
                <asp:Image ID="Image2" runat="server" AlternateText="Calendar" />
            </td>
        </tr>
        <tr>
            <td>Branch</td>
            <td><asp:DropDownList ID="ddlBranch" runat="server" AppendDataBoundItems="true" /></td>
        </tr>
        <tr>
            <td>Status</td>
            <td><asp:DropDownList ID="ddlStatus" runat="server" /></td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btnGenReport" runat="server" Text="Generate" OnClick="btnGenReport_Click" /></td>
        </tr>
    </table>
    <rsweb:ReportViewer ID="ReportViewer1" runat="server" Visible="false" />
</asp:Content>
