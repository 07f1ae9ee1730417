<%@ Page Title="Check Outward Items" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="CheckItem.aspx.cs" Inherits="RtgsWeb.Outward.CheckItem" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <h2>Outward Items for Checking</h2>
    <asp:GridView ID="gridviewItems" runat="server" AutoGenerateColumns="false">
        <Columns>
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:CheckBox ID="chkRow" runat="server" />
                    <asp:HiddenField ID="hdEdrOutId" runat="server" Value='<%# Eval("EdrOutId") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="TransactionId" HeaderText="Transaction Id" />
            <asp:BoundField DataField="SenderAccount" HeaderText="Sender Account" />
            <asp:BoundField DataField="SenderName" HeaderText="Sender Name" />
            <asp:BoundField DataField="Currency" HeaderText="Currency" />
            <asp:BoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:0.00}" />
            <asp:BoundField DataField="OtherRoutingNo" HeaderText="Receiver Routing No" />
            <asp:BoundField DataField="ReceiverAccount" HeaderText="Receiver Account" />
            <asp:BoundField DataField="ReceiverName" HeaderText="Receiver Name" />
            <asp:BoundField DataField="Purpose" HeaderText="Purpose" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="LinkButtonCehcked" runat="server" Text="Approve" OnClick="UpdateItem" />
                    <asp:LinkButton ID="LinkButtonRm" runat="server" Text="Remake" OnClick="UpdateItem" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:Button ID="btnCheckAll" runat="server" Text="Approve Selected" OnClick="CheckSelected" />
</asp:Content>
