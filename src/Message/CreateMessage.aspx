<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="CreateMessage.aspx.cs" Inherits="RtgsWeb.Message.CreateMessage" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Send a message to branches</h2>
    <p><asp:Label ID="MsgLabel" runat="server" Visible="false" /></p>
    <table>
        <tr>
            <td>Branches</td>
            <td><asp:ListBox ID="lbBranchList" runat="server" SelectionMode="Multiple" Rows="8" /></td>
        </tr>
        <tr>
            <td>Subject</td>
            <td>
                <asp:TextBox ID="tbSubject" runat="server" Columns="60" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="tbSubject"
                    ErrorMessage="Subject required" Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td>Message</td>
            <td>
                <asp:TextBox ID="tbMessage" runat="server" TextMode="MultiLine" Rows="6" Columns="60" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="tbMessage"
                    ErrorMessage="Message required" Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btSend" runat="server" Text="Send" OnClick="btSend_Click" /></td>
        </tr>
    </table>
</asp:Content>
