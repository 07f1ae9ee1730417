<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="CheckItem170.aspx.cs" Inherits="RtgsWeb.Inward.CheckItem170" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Inward items and returns to check</h2>
    <asp:UpdatePanel ID="downloadICE" runat="server">
        <ContentTemplate>
            <asp:Button ID="ButtonTxList" runat="server" Text="Refresh" OnClick="ButtonTxListClick" />
            <asp:LinkButton ID="PostBack" runat="server" Text="Reload" OnClick="PbClick" />
            <div id="divEFTItemList" runat="server">
                <asp:GridView ID="gridviewTxList" runat="server" AutoGenerateColumns="false">
                    <Columns>
                        <asp:HyperLinkField Text="Check" DataNavigateUrlFields="EdrInId" DataNavigateUrlFormatString="CheckItemProcess.aspx?edrId={0}" Target="_blank" />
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
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
