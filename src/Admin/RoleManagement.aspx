<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="RoleManagement.aspx.cs" Inherits="RtgsWeb.Admin.RoleManagement" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Role management</h2>
    <table>
        <tr>
            <td>Role</td>
            <td>
                <asp:DropDownList ID="ddlRole" runat="server" AppendDataBoundItems="true" AutoPostBack="true"
                    OnSelectedIndexChanged="ddlRole_SelectedIndexChanged" />
            </td>
        </tr>
        <tr>
            <td>Role name</td>
            <td><asp:TextBox ID="txtRoleName" runat="server" /></td>
        </tr>
        <tr>
            <td>Home page</td>
            <td>
                <asp:DropDownList ID="ddlHomePage" runat="server">
                    <asp:ListItem Value="About.aspx" Text="Head office dashboard (About.aspx)" />
                    <asp:ListItem Value="BranchHome.aspx" Text="Branch dashboard (BranchHome.aspx)" />
                    <asp:ListItem Value="Outward/ItemStatus055.aspx" Text="Outward status 055" />
                    <asp:ListItem Value="Outward/ItemStatus170.aspx" Text="Outward status 170" />
                    <asp:ListItem Value="Outward/ItemStatusBranch.aspx" Text="Outward status (branch)" />
                    <asp:ListItem Value="Inward/ItemStatus055.aspx" Text="Inward status 055" />
                    <asp:ListItem Value="Inward/ItemStatus170.aspx" Text="Inward status 170" />
                    <asp:ListItem Value="Inward/ItemStatusBranch.aspx" Text="Inward status (branch)" />
                    <asp:ListItem Value="Message/ViewMessage.aspx" Text="Messages" />
                    <asp:ListItem Value="Admin/User.aspx" Text="Users" />
                </asp:DropDownList>
            </td>
        </tr>
    </table>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:TreeView ID="TreeView1" runat="server" ShowCheckBoxes="All"
                OnSelectedNodeChanged="TreeView1_SelectedNodeChanged" OnTreeNodeCheckChanged="TreeView1_TreeNodeCheckChanged" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Button ID="btnAdd" runat="server" Text="Save" OnClick="btnAdd_Click" />
    <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
</asp:Content>
