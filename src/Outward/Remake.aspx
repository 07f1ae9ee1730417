<%@ Page Title="Remake" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Remake.aspx.cs" Inherits="RtgsWeb.Outward.Remake" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <div id="itemList" runat="server">
        <h2><asp:Label ID="Label1" runat="server" Text="Items for Remake" /></h2>
        <asp:GridView ID="gridviewItems" runat="server" AutoGenerateColumns="false"
            OnPageIndexChanging="gridviewItems_PageIndexChanging" OnRowDataBound="gridviewItems_RowDataBound">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:HiddenField ID="hdEdrOutId" runat="server" Value='<%# Eval("EdrOutId") %>' />
                        <asp:HiddenField ID="hdCategoryPurpose" runat="server" Value='<%# Eval("CategoryPurpose") %>' />
                        <asp:LinkButton ID="LinkButtonRm" runat="server" Text="Remake" OnClick="UpdateItem" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TransactionId" HeaderText="Transaction Id" />
                <asp:BoundField DataField="ItemTypeName" HeaderText="Item Type" />
                <asp:BoundField DataField="TransactionTypeName" HeaderText="Transaction Type" />
                <asp:BoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="Currency" HeaderText="Currency" />
                <asp:BoundField DataField="ReceiverAccount" HeaderText="Receiver Account" />
                <asp:BoundField DataField="ReceiverName" HeaderText="Receiver Name" />
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
