<%@ Page Title="Outward Status" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="ItemStatus170.aspx.cs" Inherits="RtgsWeb.Outward.ItemStatus170" %>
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
                <li><asp:LinkButton ID="linkReversed" runat="server" Text="Reversed" OnClick="LinkButtonClicked" /></li>
            </ul>
            <asp:HyperLink ID="linkSendOutward" runat="server" Text="Send Outward" />
        </fieldset>
        <fieldset id="Fieldset2" runat="server">
            <legend><asp:Label ID="Label2" runat="server" Text="Received Reversals" /></legend>
            <ul>
                <li><asp:LinkButton ID="linkReturn" runat="server" Text="Completed" OnClick="LinkButtonClicked" /></li>
                <li><asp:LinkButton ID="linkReturnBrigde" runat="server" Text="Bridge Error" OnClick="LinkButtonClicked" /></li>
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
                        <asp:CheckBox ID="chkRow" runat="server" />
                        <asp:HiddenField ID="hdEdrOutId2" runat="server" Value='<%# Eval("EdrOutId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:HiddenField ID="hdEdrOutId" runat="server" Value='<%# Eval("EdrOutId") %>' />
                        <asp:LinkButton ID="LinkButtonReverse" runat="server" Text="Reverse" OnClick="ButtonReverseClick" OnClientClick="return confirm('Reverse this item?');" />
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
    <asp:Panel ID="panelTask" runat="server">
        <asp:RadioButton ID="RadioButton2" runat="server" GroupName="SelectRows" Text="Select None" AutoPostBack="true" OnCheckedChanged="RadioButton_CheckedChanged" Checked="true" />
        <asp:RadioButton ID="RadioButton1" runat="server" GroupName="SelectRows" Text="Select All" AutoPostBack="true" OnCheckedChanged="RadioButton_CheckedChanged" />
        <asp:Button ID="btnGetStatus" runat="server" Text="Get Status" OnClick="SendSelected" />
        <asp:Button ID="btnCancelAll" runat="server" Text="Cancel" OnClick="SendSelected" />
        <asp:DropDownList ID="ddPriority" runat="server">
            <asp:ListItem Value="0011">High</asp:ListItem>
            <asp:ListItem Value="0030" Selected="True">Normal</asp:ListItem>
            <asp:ListItem Value="0098">Low</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnChangePriority" runat="server" Text="Change Priority" OnClick="SendSelected" />
    </asp:Panel>
</asp:Content>
