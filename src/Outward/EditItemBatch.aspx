<%@ Page Title="Batch Upload" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="EditItemBatch.aspx.cs" Inherits="RtgsWeb.Outward.EditItemBatch" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h2><asp:Label ID="Label4" runat="server" Text="Batch Upload" /></h2>
    <p>
        <asp:FileUpload ID="FileUploadExcel" runat="server" />
        <asp:Button ID="btParseXlsFile" runat="server" Text="Upload" OnClick="btParseXlsFile_Click" />
    </p>
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <table>
        <tr>
            <td>Settlement Date</td>
            <td>
                <asp:TextBox ID="tbsettDate" runat="server" />
                <asp:Image ID="Image1" runat="server" AlternateText="Calendar" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" />
            </td>
        </tr>
    </table>
    <h3><asp:Label ID="Label2" runat="server" Text="Items" /></h3>
    <asp:GridView ID="gridviewItems" runat="server" AutoGenerateColumns="false" ShowFooter="true" OnRowDataBound="gridviewItems_RowDataBound">
        <Columns>
            <asp:BoundField DataField="SenderAcc" HeaderText="Sender Account" />
            <asp:BoundField DataField="SenderName" HeaderText="Sender Name" />
            <asp:BoundField DataField="ReceivingBankRt" HeaderText="Routing No" />
            <asp:BoundField DataField="ReceiverBankName" HeaderText="Bank" />
            <asp:BoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:N2}" />
            <asp:BoundField DataField="Currency" HeaderText="Currency" />
            <asp:BoundField DataField="ReceiverAcc" HeaderText="Receiver Account" />
            <asp:BoundField DataField="ReceiverName" HeaderText="Receiver Name" />
            <asp:BoundField DataField="ReceiverBranchName" HeaderText="Branch" />
            <asp:BoundField DataField="Priority" HeaderText="Priority" />
            <asp:BoundField DataField="Purpose" HeaderText="Purpose" />
        </Columns>
    </asp:GridView>
    <asp:Button ID="BtInsertItems" runat="server" Text="Insert Items" OnClick="ButtonYes_Click" />
</asp:Content>
