<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Holiday.aspx.cs" Inherits="RtgsWeb.Admin.Holiday" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Holidays</h2>
    <p>
        Year: <asp:TextBox ID="txtYear" runat="server" MaxLength="4" />
        <asp:Button ID="btnGetHoliday" runat="server" Text="Get" OnClick="btnGetHoliday_Click" />
    </p>
    <p>
        Date (dd/MM/yyyy):
        <asp:TextBox ID="txtDate" runat="server" />
        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtDate" />
        <asp:Image ID="Image1" runat="server" AlternateText="Calendar" />
        <asp:Button ID="btnAddHoliday" runat="server" Text="Add" OnClick="btnAddHoliday_Click" />
        <asp:Button ID="btnDelHoliday" runat="server" Text="Delete" OnClick="btnDelHoliday_Click" />
    </p>
    <p><asp:Label ID="lbHolidays" runat="server" /></p>
    <table>
        <tr>
            <td>Friday</td>
            <td>
                <asp:RadioButtonList ID="RadioFriday" runat="server" AutoPostBack="true" RepeatDirection="Horizontal"
                    OnSelectedIndexChanged="RadioFriday_SelectedIndexChanged">
                    <asp:ListItem Value="true" Text="Open" />
                    <asp:ListItem Value="false" Text="Closed" />
                </asp:RadioButtonList>
            </td>
        </tr>
        <tr>
            <td>Saturday</td>
            <td>
                <asp:RadioButtonList ID="RadioSaturday" runat="server" AutoPostBack="true" RepeatDirection="Horizontal"
                    OnSelectedIndexChanged="RadioSaturday_SelectedIndexChanged">
                    <asp:ListItem Value="true" Text="Open" />
                    <asp:ListItem Value="false" Text="Closed" />
                </asp:RadioButtonList>
            </td>
        </tr>
    </table>
</asp:Content>
