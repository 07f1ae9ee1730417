<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="About.aspx.cs" Inherits="RtgsWeb.About" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2><asp:Label ID="lblHeader" runat="server" Text="Dashboard" /></h2>
    <fieldset>
        <legend>Settlement balances (today)</legend>
        <asp:GridView ID="gvBalance" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="Currency" HeaderText="Currency" />
                <asp:BoundField DataField="OpBl" HeaderText="Opening" DataFormatString="{0:N}" />
                <asp:BoundField DataField="CurrBl" HeaderText="Current" DataFormatString="{0:N}" />
                <asp:BoundField DataField="CrAmount" HeaderText="Credit" DataFormatString="{0:N}" />
                <asp:BoundField DataField="CrCount" HeaderText="Cr Count" />
                <asp:BoundField DataField="DrAmount" HeaderText="Debit" DataFormatString="{0:N}" />
                <asp:BoundField DataField="DrCount" HeaderText="Dr Count" />
                <asp:TemplateField HeaderText="Balance request">
                    <ItemTemplate>
                        <asp:LinkButton ID="lbCamt060" runat="server" Text="Request" OnClick="SendCamt060" />
                        <asp:HiddenField ID="hdCurrency" runat="server" Value='<%# Eval("Currency") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </fieldset>
    <fieldset>
        <legend><asp:Label ID="LabelNetDate" runat="server" /></legend>
        Net settlement: <asp:Label ID="LabelNetAmount" runat="server" />
        <asp:GridView ID="gridviewItems" runat="server" AutoGenerateColumns="true" />
    </fieldset>
    <fieldset>
        <legend><asp:Label ID="LabelNetIlfDate" runat="server" /></legend>
        <asp:Label ID="LabelNetIlf" runat="server" /><br />
        <asp:Label ID="LabelNetIlfU" runat="server" /><br />
        <asp:Label ID="LabelNetIlfE" runat="server" /><br />
        <asp:Label ID="LabelNetIlfJ" runat="server" /><br />
        <asp:Label ID="LabelNetIlfG" runat="server" />
    </fieldset>
    <fieldset>
        <legend>Last received</legend>
        Inward: <asp:Label ID="lbInRecvTime" runat="server" /><br />
        Outward return: <asp:Label ID="lbInRetRecvTime" runat="server" /><br />
        ILF: <asp:Label ID="lbInDirDr" runat="server" /><br />
        Text message: <asp:Label ID="lbTxtMessage" runat="server" /><br />
        Messages (7 days): <asp:Label ID="lbMessage" runat="server" /><br />
        STP count: <asp:Label ID="lblStpCount" runat="server" Text="-" />,
        STP time: <asp:Label ID="lblStpTime" runat="server" Text="-" />
    </fieldset>
    <fieldset>
        <legend><asp:Label ID="Label1" runat="server" Text="Outward" /></legend>
        <asp:HyperLink ID="linkOutStatus" runat="server" Text="Outward status" /><br />
        <asp:HyperLink ID="linkSendOutward" runat="server" Text="Send Outward" /><br />
        <asp:HyperLink ID="linkReadySend" runat="server" Text="ReadyToSend (0)" /><br />
        <asp:HyperLink ID="linkSent" runat="server" Text="Sent (0)" /><br />
        <asp:HyperLink ID="linkSentFailed" runat="server" Text="SentFailed (0)" /><br />
        <asp:HyperLink ID="linkSentAck" runat="server" Text="SentAcknowledged (0)" /><br />
        <asp:HyperLink ID="linkSentNak" runat="server" Text="SentNotAcknowledged (0)" /><br />
        <asp:HyperLink ID="linkFutureDated" runat="server" Text="Inactive (0)" /><br />
        <asp:HyperLink ID="linkPending" runat="server" Text="Pending (0)" /><br />
        <asp:HyperLink ID="linkProcessing" runat="server" Text="In Process (0)" /><br />
        <asp:HyperLink ID="linkCancelled" runat="server" Text="Cancelled (0)" /><br />
        <asp:HyperLink ID="linkRejected" runat="server" Text="Rejected (0)" />
    </fieldset>
    <fieldset>
        <legend><asp:Label ID="Label2" runat="server" Text="Inward" /></legend>
        <asp:HyperLink ID="linkInStatus" runat="server" Text="Inward status" /><br />
        <asp:HyperLink ID="linkSendReturn" runat="server" NavigateUrl="~/Inward/SendReturn.aspx" Text="Send Outward Reverse" /><br />
        Outward return: <asp:HyperLink ID="linkORNotComp" runat="server" Text="Not Completed" /><br />
        ILF return: <asp:HyperLink ID="linkIlfNotComp" runat="server" Text="Not Completed" />
    </fieldset>
    <asp:Panel ID="panelBach" runat="server">
        EFT net settlement: <asp:Label ID="lbEftNet" runat="server" />
    </asp:Panel>
</asp:Content>
