<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="CertManager.aspx.cs" Inherits="RtgsWeb.Admin.CertManager" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Signing certificate</h2>
    <table>
        <tr>
            <td>Certificate CN</td>
            <td><asp:TextBox ID="txtCn" runat="server" /></td>
        </tr>
        <tr>
            <td>Expiry (dd/MM/yyyy)</td>
            <td>
                <asp:TextBox ID="tbsettDate" runat="server" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" />
                <asp:Image ID="Image1" runat="server" AlternateText="Calendar" />
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="Button1" runat="server" Text="Submit" OnClick="SubmitRequest" /></td>
        </tr>
    </table>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <p><asp:LinkButton ID="linkCert" runat="server" Text="Download certificate" OnClick="linkCert_OnClick" /></p>
    <p>
        <asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" Rows="4" Columns="60" /><br />
        <asp:LinkButton ID="lbTest" runat="server" Text="Test sign" OnClick="lbTest_OnClick" />
    </p>
</asp:Content>
