<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="IlfStatus.aspx.cs" Inherits="RtgsWeb.Inward.IlfStatus" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>ILF status (today)</h2>
    <fieldset id="fsSummary" runat="server">
        <legend><asp:Label ID="LabelBank" runat="server" Text="ILF" /></legend>
        <fieldset id="Fieldset1" runat="server">
            <legend><asp:Label ID="Label1" runat="server" Text="ILF debit (inward)" /></legend>
            <asp:LinkButton ID="linkIlfIn" runat="server" Text="ILF Debit (0)" OnClick="LinkButtonClicked" />
        </fieldset>
        <fieldset id="Fieldset2" runat="server">
            <legend><asp:Label ID="Label2" runat="server" Text="ILF return (outward)" /></legend>
            <asp:LinkButton ID="LinkCompleted" runat="server" Text="Completed (0)" OnClick="LinkButtonClicked" />
            <asp:LinkButton ID="LinkNotCompleted" runat="server" Text="Not Completed (0)" OnClick="LinkButtonClicked" />
            <asp:HyperLink ID="linkSendOutward" runat="server" Text="Send outward" />
        </fieldset>
    </fieldset>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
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
