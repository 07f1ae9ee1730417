<%@ Page Title="Send Outward" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="SendItem170.aspx.cs" Inherits="RtgsWeb.Outward.SendItem170" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <asp:HiddenField ID="hfSelectedPriority" runat="server" Value="11" />
    <fieldset id="fsLinks" runat="server">
        <legend><asp:Label ID="LabelBank" runat="server" Text="Send Outward" /></legend>
        <ul>
        <li><asp:LinkButton ID="linkHigh" runat="server" Text="High (0)" OnClick="LinkButtonClicked" /></li>
        <li><asp:LinkButton ID="linkNormal" runat="server" Text="Normal (0)" OnClick="LinkButtonClicked" /></li>
        <li><asp:LinkButton ID="linkLow" runat="server" Text="Low (0)" OnClick="LinkButtonClicked" /></li>
        </ul>
        <table>
            <tr><td>BDT</td><td><asp:Label ID="LabelBdt" runat="server" /></td></tr>
            <tr><td>USD</td><td><asp:Label ID="LabelUsd" runat="server" /></td></tr>
            <tr><td>EUR</td><td><asp:Label ID="LabelEur" runat="server" /></td></tr>
            <tr><td>JPY</td><td><asp:Label ID="LabelJpy" runat="server" /></td></tr>
            <tr><td>GBP</td><td><asp:Label ID="LabelGbp" runat="server" /></td></tr>
        </table>
    </fieldset>
    <div id="itemList" runat="server">
        <h3><asp:Label ID="Label1" runat="server" Text="Items" /></h3>
        <asp:RadioButton ID="RadioButton1" runat="server" GroupName="SelectRows" Text="Select All" AutoPostBack="true" OnCheckedChanged="RadioButton_CheckedChanged" />
        <asp:RadioButton ID="RadioButton2" runat="server" GroupName="SelectRows" Text="Select None" AutoPostBack="true" OnCheckedChanged="RadioButton_CheckedChanged" Checked="true" />
        <asp:GridView ID="gridviewItems" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Priority">
                    <ItemTemplate>
                        <asp:CheckBox ID="chkRow" runat="server" />
                        <asp:HiddenField ID="hdEdrOutId" runat="server" Value='<%# Eval("EdrOutId") %>' />
                        <asp:DropDownList ID="ddPriority" runat="server" SelectedValue='<%# Eval("ServiceLevel") %>'>
                            <asp:ListItem Value="0011">High</asp:ListItem>
                            <asp:ListItem Value="0030">Normal</asp:ListItem>
                            <asp:ListItem Value="0098">Low</asp:ListItem>
                        </asp:DropDownList>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TransactionId" HeaderText="Transaction Id" />
                <asp:BoundField DataField="SenderAccount" HeaderText="Sender Account" />
                <asp:BoundField DataField="SenderName" HeaderText="Sender Name" />
                <asp:BoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="TransactionTypeName" HeaderText="Type" />
                <asp:BoundField DataField="Currency" HeaderText="Currency" />
                <asp:BoundField DataField="ReceiverAccount" HeaderText="Receiver Account" />
                <asp:BoundField DataField="ReceiverName" HeaderText="Receiver Name" />
                <asp:BoundField DataField="OtherRoutingNo" HeaderText="Receiver Routing No" />
                <asp:BoundField DataField="Purpose" HeaderText="Purpose" />
                <asp:BoundField DataField="OtherBankCode" HeaderText="Receiving Bank" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:LinkButton ID="LinkButtonSend" runat="server" Text="Send" OnClick="SendOutwardItem" />
                        <asp:LinkButton ID="LinkButtonReverse" runat="server" Text="Reverse" OnClick="ButtonDeleteItemYesClick" OnClientClick="return confirm('Reverse this item?');" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnSendAll" runat="server" Text="Send Selected" OnClick="SendSelected" />
        <asp:Button ID="btnSendMultiple" runat="server" Text="Send Selected as One Message" OnClick="SendMultiple" />
    </div>
</asp:Content>
