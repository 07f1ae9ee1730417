<%@ Page Title="Returned Items" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="InwardReturn.aspx.cs" Inherits="RtgsWeb.Outward.InwardReturn" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <div id="itemList" runat="server">
        <h2><asp:Label ID="Label1" runat="server" Text="Returned Items" /></h2>
        <asp:GridView ID="gridviewItems" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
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
                <asp:BoundField DataField="TransactionTypeName" HeaderText="Type" />
                <asp:BoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="Currency" HeaderText="Currency" />
                <asp:BoundField DataField="ReceiverAccount" HeaderText="Receiver Account" />
                <asp:BoundField DataField="ReceiverName" HeaderText="Receiver Name" />
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
