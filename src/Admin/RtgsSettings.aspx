<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="RtgsSettings.aspx.cs" Inherits="RtgsWeb.Admin.RtgsSettings" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>RTGS settings</h2>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <table>
        <tr>
            <td>Special character required</td>
            <td>
                <asp:RadioButtonList ID="radioSpecialChar" runat="server" AutoPostBack="true" RepeatDirection="Horizontal"
                    OnSelectedIndexChanged="radioSpecialCharChanged">
                    <asp:ListItem Value="Yes" Text="Yes" />
                    <asp:ListItem Value="No" Text="No" />
                </asp:RadioButtonList>
            </td>
        </tr>
        <tr>
            <td>Minimum password length</td>
            <td><asp:TextBox ID="txtPassMinLength" runat="server" AutoPostBack="true" OnTextChanged="txtPassMinLengthChanged" /></td>
        </tr>
        <tr>
            <td>Password expiry (days)</td>
            <td><asp:TextBox ID="txtPassExpiry" runat="server" AutoPostBack="true" OnTextChanged="txtPassExpiryChanged" /></td>
        </tr>
        <tr>
            <td>Balance enquiry interval</td>
            <td><asp:TextBox ID="txtBalanceInterval" runat="server" AutoPostBack="true" OnTextChanged="txtBalanceIntervalChanged" /></td>
        </tr>
        <tr>
            <td>Stop outward</td>
            <td>
                <asp:RadioButtonList ID="radioStopOutward" runat="server" AutoPostBack="true" RepeatDirection="Horizontal"
                    OnSelectedIndexChanged="radioStopOutwardChanged">
                    <asp:ListItem Value="Yes" Text="Yes" />
                    <asp:ListItem Value="No" Text="No" />
                </asp:RadioButtonList>
            </td>
        </tr>
        <tr>
            <td>Start time (hh.mm)</td>
            <td><asp:TextBox ID="txtStartTime" runat="server" AutoPostBack="true" OnTextChanged="txtStartTimeChanged" /></td>
        </tr>
        <tr>
            <td>End time (hh.mm)</td>
            <td><asp:TextBox ID="txtEndTime" runat="server" AutoPostBack="true" OnTextChanged="txtEndTimeChanged" /></td>
        </tr>
    </table>
    <asp:Button ID="btnApp" runat="server" Text="Reload application cache" OnClick="btnApp_Click" />
</asp:Content>
