<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="MakeItem170.aspx.cs" Inherits="RtgsWeb.Inward.MakeItem170" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Inward items (maker)</h2>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <asp:UpdatePanel ID="downloadICE" runat="server">
        <ContentTemplate>
    <p>
        Settlement date (dd/MM/yyyy):
        <asp:TextBox ID="tbsettDate" runat="server" />
        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" />
        <asp:Image ID="Image1" runat="server" AlternateText="Calendar" />
    </p>
    <p>
        <asp:RadioButton ID="rbCustomer" runat="server" GroupName="ItemKind" Text="Customer" Checked="true" />
        <asp:RadioButton ID="rbBank" runat="server" GroupName="ItemKind" Text="Bank" />
        &nbsp;
        <asp:RadioButton ID="rbBdt" runat="server" GroupName="Currency" Text="BDT" Checked="true" />
        <asp:RadioButton ID="rbUsd" runat="server" GroupName="Currency" Text="USD" />
        <asp:RadioButton ID="rbEur" runat="server" GroupName="Currency" Text="EUR" />
        <asp:Button ID="ButtonTxList" runat="server" Text="Show" OnClick="ButtonTxListClick" />
        <asp:LinkButton ID="PostBack" runat="server" Text="Refresh" OnClick="PbClick" />
    </p>
    <div id="divEFTItemList" runat="server">
        <asp:RadioButton ID="RadioButton1" runat="server" GroupName="SelectRows" Text="Select all" AutoPostBack="true"
            OnCheckedChanged="RadioButton_CheckedChanged" />
        <asp:RadioButton ID="RadioButton2" runat="server" GroupName="SelectRows" Text="Clear all" Checked="true" AutoPostBack="true"
            OnCheckedChanged="RadioButton_CheckedChanged" />
        <asp:GridView ID="gridviewTxList" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkRow" runat="server" />
                        <asp:HiddenField ID="hfEdrInId" runat="server" Value='<%# Eval("EdrInId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                    <asp:BoundField DataField="TransactionId" HeaderText="Transaction ID" />
                    <asp:BoundField DataField="SettlementDate" HeaderText="Settlement date" DataFormatString="{0:dd/MM/yyyy}" />
                    <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                    <asp:BoundField DataField="OtherBankName" HeaderText="Sender bank" />
                    <asp:BoundField DataField="SenderAccount" HeaderText="Sender account" />
                    <asp:BoundField DataField="SenderName" HeaderText="Sender name" />
                    <asp:BoundField DataField="Amount" HeaderText="Amount" />
                    <asp:BoundField DataField="ReceiverAccount" HeaderText="Receiver account" />
                    <asp:BoundField DataField="Currency" HeaderText="Currency" />
                    <asp:BoundField DataField="ReceiverName" HeaderText="Receiver name" />
                <asp:HyperLinkField Text="Return" DataNavigateUrlFields="EdrInId" DataNavigateUrlFormatString="MakeItemProcess.aspx?edrId={0}" Target="_blank" />
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnDlExcel" runat="server" Text="Download Excel" OnClick="PerformAction" />
        <asp:Button ID="btnFinalize" runat="server" Text="Finalize" OnClick="PerformAction" />
    </div>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
