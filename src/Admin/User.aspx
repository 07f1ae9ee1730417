<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="User.aspx.cs" Inherits="RtgsWeb.Admin.User" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Users</h2>
    <fieldset>
        <legend>Find users</legend>
        Branch: <asp:DropDownList ID="DropDownListBranch" runat="server" AppendDataBoundItems="true" />
        Employee code: <asp:TextBox ID="tbCode" runat="server" />
        <asp:Button ID="ButtonGetUser" runat="server" Text="Get users" OnClick="ButtonGetUser_Click" />
        <br />
        <asp:Label ID="LabelBranch" runat="server" />
        <asp:GridView ID="gridviewActive" runat="server" AutoGenerateColumns="false"
            OnSelectedIndexChanging="gridviewActive_SelectedIndexChanging">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:LinkButton ID="lbSelect" runat="server" CommandName="Select" Text="Select" />
                        <asp:HiddenField ID="hdUserID" runat="server" Value='<%# Eval("UserID") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Name" HeaderText="User name" />
                <asp:BoundField DataField="FullName" HeaderText="Full name" />
                <asp:BoundField DataField="Code" HeaderText="Code" />
                <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                <asp:BoundField DataField="RoleName" HeaderText="Role" />
                <asp:BoundField DataField="ActivityStatus" HeaderText="Status" />
            </Columns>
        </asp:GridView>
    </fieldset>
    <fieldset>
        <legend>User <asp:Label ID="LabelUserID" runat="server" /></legend>
        <table>
            <tr><td>User name</td><td><asp:TextBox ID="TextBoxName" runat="server" /></td></tr>
            <tr><td>Full name</td><td><asp:TextBox ID="txtFullName" runat="server" /></td></tr>
            <tr><td>Phone</td><td><asp:TextBox ID="txtPhoneNo" runat="server" /></td></tr>
            <tr><td>Employee code</td><td><asp:TextBox ID="txtCode" runat="server" /></td></tr>
            <tr><td>Role</td><td><asp:DropDownList ID="ddlRole" runat="server" AppendDataBoundItems="true" /></td></tr>
        </table>
        <table>
            <tr>
                <td></td>
                <td>Maker limit</td>
                <td>Checker limit</td>
                <td>Send limit</td>
            </tr>
            <tr>
                <td>BDT</td>
                <td><asp:TextBox ID="txtMakeLimitBdt" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="txtCheckLimitBdt" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="txtSendLimitBdt" runat="server" Text="0" /></td>
            </tr>
            <tr>
                <td>USD</td>
                <td><asp:TextBox ID="txtMakeLimitUsd" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="txtCheckLimitUsd" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="txtSendLimitUsd" runat="server" Text="0" /></td>
            </tr>
            <tr>
                <td>EUR</td>
                <td><asp:TextBox ID="txtMakeLimitEur" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="txtCheckLimitEur" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="txtSendLimitEur" runat="server" Text="0" /></td>
            </tr>
            <tr>
                <td>JPY</td>
                <td><asp:TextBox ID="txtMakeLimitJpy" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="txtCheckLimitJpy" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="txtSendLimitJpy" runat="server" Text="0" /></td>
            </tr>
            <tr>
                <td>GBP</td>
                <td><asp:TextBox ID="txtMakeLimitGbp" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="txtCheckLimitGbp" runat="server" Text="0" /></td>
                <td><asp:TextBox ID="txtSendLimitGbp" runat="server" Text="0" /></td>
            </tr>
        </table>
        <asp:Panel ID="panelStatus" runat="server">
            <asp:CheckBox ID="CheckBoxInactive" runat="server" Text="Inactive" />
        </asp:Panel>
        <asp:Button ID="btnAddUser" runat="server" Text="Add / Update" OnClick="btnAddUser_Click" />
        <asp:Button ID="btnResetPassword" runat="server" Text="Reset password" OnClick="btnResetPassword_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="brnUnlock" runat="server" Text="Unlock" Visible="false" OnClick="brnUnlock_Click" />
        <asp:Panel ID="PanelError" runat="server">
            <asp:Label ID="labelError" runat="server" />
        </asp:Panel>
    </fieldset>
    <fieldset>
        <legend>User report</legend>
        Branch: <asp:DropDownList ID="ddlBranchReport" runat="server" AppendDataBoundItems="true" />
        <asp:Button ID="ButtonUserReport" runat="server" Text="Show report" OnClick="ButtonUserReport_Click" />
        <rsweb:ReportViewer ID="ReportViewer1" runat="server" Visible="false" />
    </fieldset>
</asp:Content>
