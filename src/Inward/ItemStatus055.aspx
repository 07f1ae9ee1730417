<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="ItemStatus055.aspx.cs" Inherits="RtgsWeb.Inward.ItemStatus055" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Inward status (today)</h2>
    <fieldset id="fsSummary" runat="server">
        <legend><asp:Label ID="LabelBank" runat="server" Text="Inward" /></legend>
        <asp:LinkButton ID="linkInward" runat="server" Text="Inward (0)" OnClick="LinkButtonClicked" /><br />
        <asp:LinkButton ID="linkDd" runat="server" Text="DD (0)" OnClick="LinkButtonClicked" /><br />
        <asp:LinkButton ID="linkDishonored" runat="server" Text="Dishonored (0)" OnClick="LinkButtonClicked" />
    </fieldset>
    <fieldset id="Fieldset2" runat="server">
        <legend><asp:Label ID="Label2" runat="server" Text="Outward return" /></legend>
        <asp:LinkButton ID="LinkCompleted" runat="server" Text="Completed (0)" OnClick="LinkButtonClicked" /><br />
        <asp:LinkButton ID="LinkNotCompleted" runat="server" Text="Not Completed (0)" OnClick="LinkButtonClicked" />
    </fieldset>
    <fieldset id="Fieldset3" runat="server">
        <legend><asp:Label ID="Label3" runat="server" Text="Items" /></legend>
        <asp:Panel ID="PanelError" runat="server">
            <asp:Label ID="labelError" runat="server" />
        </asp:Panel>
    </fieldset>
    <div id="itemList" runat="server">
        <h3><asp:Label ID="LabelItems" runat="server" /></h3>
        <asp:GridView ID="gridviewItems" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="TransactionId" HeaderText="Transaction ID" />
                <asp:BoundField DataField="SettlementDate" HeaderText="Settlement date" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="Status" HeaderText="Status" />
                <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                <asp:BoundField DataField="OtherBankName" HeaderText="Other bank" />
                <asp:BoundField DataField="SenderAccount" HeaderText="Sender account" />
                <asp:BoundField DataField="SenderName" HeaderText="Sender name" />
                <asp:BoundField DataField="ReceiverAccount" HeaderText="Receiver account" />
                <asp:BoundField DataField="ReceiverName" HeaderText="Receiver name" />
                <asp:BoundField DataField="Amount" HeaderText="Amount" />
                <asp:BoundField DataField="Currency" HeaderText="Currency" />
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
