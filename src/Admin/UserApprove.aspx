<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="UserApprove.aspx.cs" Inherits="RtgsWeb.Admin.UserApprove" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Approve users</h2>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <asp:Button ID="ButtonGetUser" runat="server" Text="Get pending users" OnClick="ButtonGetUser_Click" />
    <p><asp:Label ID="LabelBranch" runat="server" /></p>
    <asp:GridView ID="gridviewActive" runat="server" AutoGenerateColumns="false"
        OnSelectedIndexChanging="gridviewActive_SelectedIndexChanging">
        <Columns>
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="lbApprove" runat="server" CommandName="Select" Text="Approve" />
                    <asp:LinkButton ID="lbDetails" runat="server" Text="Details" OnClick="ShowDetails" />
                    <asp:HiddenField ID="hdUserID" runat="server" Value='<%# Eval("UserID") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="Name" HeaderText="User name" />
            <asp:BoundField DataField="FullName" HeaderText="Full name" />
            <asp:BoundField DataField="Code" HeaderText="Code" />
            <asp:BoundField DataField="BranchName" HeaderText="Branch" />
            <asp:BoundField DataField="RoleName" HeaderText="Role" />
            <asp:BoundField DataField="ActivityStatus" HeaderText="Status" />
            <asp:BoundField DataField="ModifiedBy" HeaderText="Modified by" />
        </Columns>
    </asp:GridView>
</asp:Content>
