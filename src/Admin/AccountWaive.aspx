<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="AccountWaive.aspx.cs" Inherits="RtgsWeb.Admin.AccountWaive" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h2>Charge waive accounts</h2>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    Account: <asp:TextBox ID="txtAcc" runat="server" />
    <asp:Button ID="ButtonGetAcc" runat="server" Text="Get" OnClick="ButtonGetAcc_Click" />
    <asp:Button ID="ButtonAddAcc" runat="server" Text="Add" OnClick="ButtonAddAcc_Click" />
    <asp:Label ID="LabelBranch" runat="server" />
    <asp:GridView ID="gridviewActive" runat="server" AutoGenerateColumns="false" OnRowDeleting="DeleteAccount">
        <Columns>
            <asp:TemplateField HeaderText="Account">
                <ItemTemplate>
                    <asp:Label ID="lbAccno" runat="server" Text='<%# Eval("AccountNo") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="CreationTime" HeaderText="Added" />
            <asp:CommandField ShowDeleteButton="true" />
        </Columns>
    </asp:GridView>
</asp:Content>
