<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="OtherBranchesMgmt.aspx.cs" Inherits="RtgsWeb.Admin.OtherBranchesMgmt" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Other banks and branches</h2>
    <fieldset>
        <legend>Upload Excel (.xls)</legend>
        <asp:Panel ID="PanelErrorAllBr" runat="server">
            <asp:Label ID="labelErrorAllBr" runat="server" />
        </asp:Panel>
        <asp:Label ID="Label4" runat="server" Text="File:" />
        <asp:FileUpload ID="FileUploadExcel" runat="server" />
        <br />
        <asp:Button ID="btParseXlsFile" runat="server" Text="Add branches" OnClick="btParseXlsFile_Click" />
        <asp:Button ID="btReadXlsFile" runat="server" Text="Count own branches" OnClick="btReadXlsFile_Click" />
        <asp:Button ID="btParseAcc" runat="server" Text="Add/update accounts" OnClick="btParseAccXlsFile_Click" />
        <asp:Button ID="btParseAccOld" runat="server" Text="Add/update accounts (bank, currency, account columns)" OnClick="btParseAccXlsFile_ClickOld" />
        <asp:Button ID="btMarkRt" runat="server" Text="Mark routing types" OnClick="btMarkRtXlsFile_Click" />
        <br />
        <asp:Button ID="ButtonMDB" runat="server" Text="Read BankDB.mdb" OnClick="ButtonMDB_Click" />
        <asp:Button ID="ButtonExcel" runat="server" Text="Read Excel" OnClick="ButtonExcel_Click" />
    </fieldset>
    <fieldset>
        <legend>Bank</legend>
        <asp:DropDownList ID="DropDownListBank" runat="server" AppendDataBoundItems="true" />
        <asp:Button ID="ButtonGetBranches" runat="server" Text="Get Branches" OnClick="ButtonGetBranches_Click" />
        <asp:Button ID="ButtonGetAcc" runat="server" Text="Get Accounts" OnClick="ButtonGetAcc_Click" />
        <asp:Panel ID="panelBranches" runat="server">
            <asp:Label ID="LabelBank" runat="server" />
            <asp:Panel ID="Panel1" runat="server">
                <asp:GridView ID="gridviewActive" runat="server" AutoGenerateColumns="true"
                    OnSelectedIndexChanging="gridviewActive_SelectedIndexChanging" />
            </asp:Panel>
        </asp:Panel>
        <asp:Panel ID="panelAcc" runat="server">
            <asp:Label ID="LabelAcc" runat="server" />
            <asp:Panel ID="Panel2" runat="server">
                <asp:GridView ID="gvSettAcc" runat="server" AutoGenerateColumns="true" />
            </asp:Panel>
        </asp:Panel>
    </fieldset>
    <fieldset>
        <legend>Add routing number</legend>
        Branch name: <asp:TextBox ID="txtName" runat="server" />
        Routing number: <asp:TextBox ID="txtRoutingNo" runat="server" MaxLength="9" />
        <asp:CheckBox ID="CheckBoxValidate" runat="server" Text="Verify check digit" Checked="true" />
        <asp:Button ID="btnAddRt" runat="server" Text="Add" OnClick="btnAddRt_Click" />
        <asp:Panel ID="PanelError" runat="server">
            <asp:Label ID="labelError" runat="server" />
        </asp:Panel>
    </fieldset>
    <fieldset>
        <legend>Check digit</legend>
        <asp:TextBox ID="TextBoxCalculate" runat="server" MaxLength="9" />
        <asp:Button ID="ButtonCalculate" runat="server" Text="Calculate" OnClick="ButtonCalculate_Click" />
    </fieldset>
    <fieldset>
        <legend>New bank</legend>
        <table>
            <tr><td>Name</td><td><asp:TextBox ID="txtNewBankName" runat="server" /></td></tr>
            <tr><td>Short name</td><td><asp:TextBox ID="txtNewBankShort" runat="server" /></td></tr>
            <tr><td>Routing number</td><td><asp:TextBox ID="txtNewBankRTNo" runat="server" MaxLength="9" />
                <asp:CheckBox ID="CheckBoxNewBank" runat="server" Text="Verify check digit" Checked="true" /></td></tr>
            <tr><td>SWIFT code</td><td><asp:TextBox ID="txtSwiftCode" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="ButtonNewBank" runat="server" Text="Add bank" OnClick="ButtonNewBank_Click" /></td></tr>
        </table>
        <asp:Panel ID="PanelNewBank" runat="server">
            <asp:Label ID="labelNewBank" runat="server" />
        </asp:Panel>
    </fieldset>
</asp:Content>
