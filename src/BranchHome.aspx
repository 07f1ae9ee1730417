<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="BranchHome.aspx.cs" Inherits="RtgsWeb.BranchHome" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2><asp:Label ID="lblHeader" runat="server" Text="Branch dashboard" /></h2>
    <fieldset>
        <legend><asp:Label ID="LabelNetDate" runat="server" /></legend>
        Currency:
        <asp:DropDownList ID="ddlCurrency" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCurrency_OnSelectedIndexChanged">
            <asp:ListItem Value="BDT">BDT</asp:ListItem>
            <asp:ListItem Value="USD">USD</asp:ListItem>
            <asp:ListItem Value="EUR">EUR</asp:ListItem>
            <asp:ListItem Value="JPY">JPY</asp:ListItem>
            <asp:ListItem Value="GBP">GBP</asp:ListItem>
        </asp:DropDownList>
        <br />
        Net amount: <asp:Label ID="LabelNetAmount" runat="server" />
        <asp:GridView ID="gridviewItems" runat="server" AutoGenerateColumns="true" />
    </fieldset>
    <fieldset>
        <legend>Outward</legend>
        <asp:HyperLink ID="linkReadyToCheck" runat="server" Text="ReadyToCheck (0)" /><br />
        <asp:HyperLink ID="linkRemake" runat="server" Text="Remake (0)" /><br />
        <asp:HyperLink ID="linkReadySend" runat="server" Text="ReadySend (0)" /><br />
        <asp:HyperLink ID="linkSent" runat="server" Text="Sent (0)" /><br />
        <asp:HyperLink ID="linkSentFailed" runat="server" Text="SentFailed (0)" /><br />
        <asp:HyperLink ID="linkSentAck" runat="server" Text="SentAck (0)" /><br />
        <asp:HyperLink ID="linkSentNak" runat="server" Text="SentNak (0)" /><br />
        <asp:HyperLink ID="linkFutureDated" runat="server" Text="Inactive (0)" /><br />
        <asp:HyperLink ID="linkPending" runat="server" Text="Pending (0)" /><br />
        <asp:HyperLink ID="linkProcessing" runat="server" Text="In Process (0)" /><br />
        <asp:HyperLink ID="linkCancelled" runat="server" Text="Cancelled (0)" /><br />
        <asp:HyperLink ID="linkRejected" runat="server" Text="Rejected (0)" />
    </fieldset>
    <fieldset>
        <legend>Outward return</legend>
        <asp:HyperLink ID="linkORComp" runat="server" Text="Completed (0)" /><br />
        <asp:HyperLink ID="linkORNotComp" runat="server" Text="Not Completed (0)" />
    </fieldset>
    <p>Messages (7 days): <asp:Label ID="lbMessage" runat="server" /></p>
</asp:Content>
