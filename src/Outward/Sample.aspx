<%@ Page Title="Sample Data" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Sample.aspx.cs" Inherits="RtgsWeb.Outward.Sample" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Sample Data</h2>
    <asp:Panel ID="PanelError" runat="server" Visible="false">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <p>
        Outward item: <asp:DropDownList ID="ddlOutId" runat="server" />
        Response:
        <asp:DropDownList ID="ddlOutStatus" runat="server">
            <asp:ListItem Value="ERRC">ERRC</asp:ListItem>
            <asp:ListItem Value="ACSP">ACSP</asp:ListItem>
            <asp:ListItem Value="PART">PART</asp:ListItem>
            <asp:ListItem Value="RJCT">RJCT</asp:ListItem>
            <asp:ListItem Value="ACWP">ACWP</asp:ListItem>
            <asp:ListItem Value="ACWC">ACWC</asp:ListItem>
            <asp:ListItem Value="CANC">CANC</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="idOutStatus" runat="server" Text="Outward Response" OnClick="idOutStatus_OnClick" />
    </p>
    <p>
        <asp:Button ID="idInRet" runat="server" Text="Inward Return" OnClick="idInRet_OnClick" />
        <asp:Button ID="idtest" runat="server" Text="Inward Customer" OnClick="idtest_OnClick" />
        <asp:Button ID="idBank" runat="server" Text="Inward Bank" OnClick="idBank_OnClick" />
        <asp:Button ID="idOut" runat="server" Text="Outward Item" OnClick="idOut_OnClick" />
        <asp:Button ID="btnDitectDebit" runat="server" Text="Direct Debit" OnClick="btnDitectDebit_OnClick" />
        <asp:Button ID="btnIlfIn" runat="server" Text="ILF" OnClick="btnIlfIn_OnClick" />
        <asp:Button ID="btnMessage" runat="server" Text="Message" OnClick="btnMessage_OnClick" />
    </p>
</asp:Content>
