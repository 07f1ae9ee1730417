<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="ActionLogPage.aspx.cs" Inherits="RtgsWeb.Admin.ActionLogPage" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Action log</h2>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <table>
                <tr>
                    <td>From (dd/MM/yyyy)</td>
                    <td>
                        <asp:TextBox ID="tbFromDate" runat="server" />
                        <asp:Image ID="Image1" runat="server" AlternateText="Calendar" />
                        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbFromDate" />
                    </td>
                    <td>To (dd/MM/yyyy)</td>
                    <td>
                        <asp:TextBox ID="tbToDate" runat="server" />
                        <asp:Image ID="Image2" runat="server" AlternateText="Calendar" />
                        <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="tbToDate" />
                    </td>
                </tr>
                <tr>
                    <td>Branch</td>
                    <td>
                        <asp:DropDownList ID="ddlBranch" runat="server" AppendDataBoundItems="true" AutoPostBack="true"
                            OnSelectedIndexChanged="ddlBranch_SelectedIndexChanged" />
                    </td>
                    <td>User</td>
                    <td><asp:DropDownList ID="ddlUser" runat="server" AppendDataBoundItems="true" /></td>
                </tr>
                <tr>
                    <td>Type</td>
                    <td><asp:DropDownList ID="ddlType" runat="server" AppendDataBoundItems="true" /></td>
                    <td></td>
                    <td><asp:Button ID="btnGenReport" runat="server" Text="Generate" OnClick="btnGenReport_Click" /></td>
                </tr>
            </table>
            <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
                <ProgressTemplate>Loading...</ProgressTemplate>
            </asp:UpdateProgress>
            <asp:Panel ID="panel" runat="server">
                <asp:Label ID="label" runat="server" />
            </asp:Panel>
            <asp:GridView ID="gridviewItems" runat="server" AutoGenerateColumns="true" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
