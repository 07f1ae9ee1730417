<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="BranchManagement.aspx.cs" Inherits="RtgsWeb.Admin.BranchManagement" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Branch management</h2>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <table>
        <tr>
            <td>Branch name</td>
            <td><asp:TextBox ID="txtName" runat="server" /></td>
        </tr>
        <tr>
            <td>Short name</td>
            <td><asp:TextBox ID="txtNameShort" runat="server" /></td>
        </tr>
        <tr>
            <td>Routing number</td>
            <td><asp:TextBox ID="txtRouting" runat="server" MaxLength="9" /></td>
        </tr>
        <tr>
            <td>Private code</td>
            <td><asp:TextBox ID="txtPriCode" runat="server" /></td>
        </tr>
        <tr>
            <td>Active</td>
            <td><asp:CheckBox ID="CheckBoxActive" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:HiddenField ID="hfSelectedBranchID" runat="server" /></td>
            <td>
                <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
                <asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="btnEdit_Click" />
                <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
            </td>
        </tr>
    </table>
    <p>
        Search:
        <asp:TextBox ID="TxtSearch" runat="server" AutoPostBack="true" OnTextChanged="TxtSearch_TextChanged" />
        <asp:Button ID="ButtonSearch" runat="server" Text="Search" />
    </p>
    <asp:GridView ID="gvBranchList" runat="server" AutoGenerateColumns="false"
        OnSelectedIndexChanging="gvBranchList_SelectedIndexChanging">
        <Columns>
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="lbSelect" runat="server" CommandName="Select" Text="Select" />
                    <asp:HiddenField ID="hdBranchID" runat="server" Value='<%# Eval("BranchId") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="BranchName" HeaderText="Name" />
            <asp:BoundField DataField="BranchShortName" HeaderText="Short name" />
            <asp:BoundField DataField="RoutingNumber" HeaderText="Routing" />
            <asp:BoundField DataField="PrivateBranchCode" HeaderText="Private code" />
            <asp:BoundField DataField="Rowstate" HeaderText="State" />
        </Columns>
    </asp:GridView>
</asp:Content>
