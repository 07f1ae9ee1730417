<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="SendReturn.aspx.cs" Inherits="RtgsWeb.Inward.SendReturn" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Send approved returns</h2>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <asp:Button ID="ButtonTxList" runat="server" Text="Refresh" OnClick="ButtonTxListClick" />
    <asp:LinkButton ID="PostBack" runat="server" Text="Reload" OnClick="PbClick" />
    <div id="divEFTItemList" runat="server">
        <asp:GridView ID="gridviewTxList" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:LinkButton ID="lbSend" runat="server" Text="Send" OnClick="SendReturnItem" />
                        <asp:HiddenField ID="hdEdrInId" runat="server" Value='<%# Eval("EdrInId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TransactionId" HeaderText="Transaction ID" />
                <asp:BoundField DataField="SettlementDate" HeaderText="Settlement date" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                <asp:BoundField DataField="OtherBankName" HeaderText="Sender bank" />
                <asp:BoundField DataField="SenderName" HeaderText="Sender name" />
                <asp:BoundField DataField="ReceiverAccount" HeaderText="Receiver account" />
                <asp:BoundField DataField="ReceiverName" HeaderText="Receiver name" />
                <asp:BoundField DataField="Amount" HeaderText="Amount" />
                <asp:BoundField DataField="Currency" HeaderText="Currency" />
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
