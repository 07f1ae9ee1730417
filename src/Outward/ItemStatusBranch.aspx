<%@ Page Title="Outward Status" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="ItemStatusBranch.aspx.cs" Inherits="RtgsWeb.Outward.ItemStatusBranch" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <fieldset id="fsSummary" runat="server">
        <legend><asp:Label ID="LabelBank" runat="server" Text="Outward" /></legend>
        <ul>
            <li><asp:LinkButton ID="linkForChecker" runat="server" Text="For Checker" OnClick="LinkButtonClicked" /></li>
            <li><asp:LinkButton ID="linkRemake" runat="server" Text="Remake" OnClick="LinkButtonClicked" /></li>
        </ul>
        <fieldset id="Fieldset1" runat="server">
            <legend><asp:Label ID="Label1" runat="server" Text="Status" /></legend>
            <ul>
                <li><asp:LinkButton ID="linkReadySend" runat="server" Text="Ready to Send" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkSent" runat="server" Text="Sent" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkSentFailed" runat="server" Text="Sent Failed" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkSentAck" runat="server" Text="Sent Ack" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkSentNak" runat="server" Text="Sent Nak" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkFutureDated" runat="server" Text="Inactive" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkPending" runat="server" Text="Queued" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkProcessing" runat="server" Text="In Process" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkCancelled" runat="server" Text="Cancelled" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkRejected" runat="server" Text="Rejected" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkCompleted" runat="server" Text="Completed" OnClick="LinkButtonClicked" /></li>
            </ul>
            <asp:HyperLink ID="linkSendOutward" runat="server" Text="Send Outward" />
        </fieldset>
        <fieldset id="Fieldset2" runat="server">
            <legend><asp:Label ID="Label2" runat="server" Text="Received Reversals" /></legend>
            <ul>
                <li><asp:LinkButton ID="linkReturn" runat="server" Text="Completed" OnClick="LinkButtonClicked" /></li>
            </ul>
        </fieldset>
    </fieldset>
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <div id="itemList" runat="server">
        <h3><asp:Label ID="LabelItems" runat="server" /></h3>
        <asp:GridView ID="gridviewItems" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:HiddenField ID="hdEdrOutId" runat="server" Value='<%# Eval("EdrOutId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TransactionId" HeaderText="Transaction Id" />
                <asp:BoundField DataField="SenderAccount" HeaderText="Sender Account" />
                <asp:BoundField DataField="ReceiverAccount" HeaderText="Receiver Account" />
                <asp:BoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="Currency" HeaderText="Currency" />
                <asp:BoundField DataField="Status" HeaderText="Status" Visible="false" />
                <asp:BoundField DataField="SettlementDate" HeaderText="Settlement Date" DataFormatString="{0:dd/MM/yyyy}" Visible="false" />
                <asp:BoundField DataField="CategoryPurpose" HeaderText="Category Purpose" Visible="false" />
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
