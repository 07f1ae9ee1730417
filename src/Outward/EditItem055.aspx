<%@ Page Title="Outward Item" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="EditItem055.aspx.cs" Inherits="RtgsWeb.Outward.EditItem055" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:HiddenField ID="hfEdrOutId" runat="server" />
    <h2><asp:Label ID="Label1" runat="server" Text="Outward Item (Customer)" /></h2>
    <asp:UpdatePanel ID="UpdatePanel2" runat="server">
        <ContentTemplate>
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
                <tr>
                    <td>Sender Account</td>
                    <td>
                        <asp:TextBox ID="tbSenderAcc" runat="server" AutoPostBack="true" OnTextChanged="tbSenderAcc_OnTextChanged" />
                        <asp:Button ID="btnGetInfo" runat="server" Text="Get Info" OnClick="OnClickGetInfo" CausesValidation="false" />
                    </td>
                </tr>
                <tr>
                    <td>Sender Name</td>
                    <td><asp:Panel ID="panelSenderName" runat="server"><asp:TextBox ID="tbSenderName" runat="server" /></asp:Panel></td>
                </tr>
                <tr>
                    <td>Balance</td>
                    <td><asp:TextBox ID="tbBalance" runat="server" /> <asp:Label ID="lbAccOpMode" runat="server" /></td>
                </tr>
                <tr>
                    <td>Signature</td>
                    <td><img id="imgSign" runat="server" alt="Signature" src="" /></td>
                </tr>
                <tr>
                    <td>Amount</td>
                    <td>
                        <asp:TextBox ID="tbAmount" runat="server" />
                        <asp:DropDownList ID="ddlCurrency" runat="server" />
                        <asp:Label ID="labelAmountWord" runat="server" />
                    </td>
                </tr>
                <tr>
                    <td>Priority</td>
                    <td>
                        <asp:DropDownList ID="ddlPriority" runat="server">
                            <asp:ListItem Value="0011">High</asp:ListItem>
                            <asp:ListItem Value="0030" Selected="True">Normal</asp:ListItem>
                            <asp:ListItem Value="0098">Low</asp:ListItem>
                        </asp:DropDownList>
                    </td>
                </tr>
                <tr>
                    <td><asp:Label ID="label3" runat="server" Text="Purpose" /></td>
                    <td><asp:TextBox ID="txtPurpose" runat="server" /></td>
                </tr>
                <tr>
                    <td colspan="2"><asp:Label ID="Label2" runat="server" Text="Receiver" /></td>
                </tr>
                <tr>
                    <td>Bank</td>
                    <td><asp:DropDownList ID="DropDownListBank" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListBank_SelectedIndexChanged" /></td>
                </tr>
                <tr>
                    <td>Branch</td>
                    <td><asp:DropDownList ID="DropDownListBranch" runat="server" DataTextField="Details" DataValueField="RoutingNo" /></td>
                </tr>
                <tr>
                    <td>Receiver Account</td>
                    <td><asp:TextBox ID="tbRcvAccountNum" runat="server" /></td>
                </tr>
                <tr>
                    <td>Receiver Name</td>
                    <td><asp:Panel ID="panelRecvName" runat="server"><asp:TextBox ID="tbRcvName" runat="server" /></asp:Panel></td>
                </tr>
            </table>
            <asp:Button ID="btCreateItem" runat="server" Text="Save" OnClick="btCreateItem_Click" />
            <asp:Button ID="btnDeleteItem" runat="server" Text="Delete" OnClick="btDeleteItem_Click" Visible="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
