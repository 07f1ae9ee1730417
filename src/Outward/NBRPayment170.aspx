<%@ Page Title="Outward Item" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="NBRPayment170.aspx.cs" Inherits="RtgsWeb.Outward.NBRPayment170" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:HiddenField ID="hfEdrOutId" runat="server" />
    <h2><asp:Label ID="Label1" runat="server" Text="NBR Payment" /></h2>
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
                        <asp:TextBox ID="tbSenderAcc" runat="server" />
                        <asp:Button ID="btnGetInfo" runat="server" Text="Get Info" OnClick="OnClickGetInfo" CausesValidation="false" />
                    </td>
                </tr>
                <tr>
                    <td>Sender Name</td>
                    <td><asp:Panel ID="panelSenderName" runat="server"><asp:TextBox ID="tbSenderName" runat="server" /></asp:Panel></td>
                </tr>
                <tr>
                    <td>Mobile No</td>
                    <td><asp:TextBox ID="tbMobileNo" runat="server" /></td>
                </tr>
                <tr>
                    <td>Sender E-mail</td>
                    <td><asp:TextBox ID="tbSenderEmail" runat="server" /></td>
                </tr>
                <tr>
                    <td>Balance</td>
                    <td><asp:Label ID="labelBalance" runat="server" /></td>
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
                    <td><asp:DropDownList ID="DropDownListBranch" runat="server" DataTextField="BranchName" DataValueField="RoutingNo" /></td>
                </tr>
                <tr>
                    <td>Receiver Account</td>
                    <td><asp:TextBox ID="tbRcvAccountNum" runat="server" /></td>
                </tr>
                <tr>
                    <td>Receiver Name</td>
                    <td><asp:Panel ID="panelRecvName" runat="server"><asp:TextBox ID="tbRcvName" runat="server" /></asp:Panel></td>
                </tr>
                <tr>
                    <td>Receiver E-mail</td>
                    <td><asp:TextBox ID="tbReceiverEmail" runat="server" /></td>
                </tr>
                <tr>
                    <td colspan="2"><asp:Label ID="Label4" runat="server" Text="Customs Details" /></td>
                </tr>
                <tr>
                    <td>Customs Office Code</td>
                    <td>
                        <asp:TextBox ID="tb_CustomsOfficeCode" runat="server" />
                        <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="tb_CustomsOfficeCode" ValidationExpression="^\S{1,3}$" ErrorMessage="1-3 characters" EnableClientScript="false" Display="Dynamic" />
                    </td>
                </tr>
                <tr>
                    <td>Reg. Year</td>
                    <td>
                        <asp:TextBox ID="tb_RegYear" runat="server" />
                        <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="tb_RegYear" ValidationExpression="^\d{4}$" ErrorMessage="4 digits" EnableClientScript="false" Display="Dynamic" />
                    </td>
                </tr>
                <tr>
                    <td>Reg. Number</td>
                    <td>
                        <asp:TextBox ID="tb_RegNumber" runat="server" />
                        <asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="tb_RegNumber" ValidationExpression="^\S{1,12}$" ErrorMessage="1-12 characters" EnableClientScript="false" Display="Dynamic" />
                    </td>
                </tr>
                <tr>
                    <td>Declarant Code</td>
                    <td>
                        <asp:TextBox ID="tb_DeclarantCode" runat="server" />
                        <asp:RegularExpressionValidator ID="RegularExpressionValidator4" runat="server" ControlToValidate="tb_DeclarantCode" ValidationExpression="^\S{1,18}$" ErrorMessage="1-18 characters" EnableClientScript="false" Display="Dynamic" />
                    </td>
                </tr>
                <tr>
                    <td>Customer Mobile Number</td>
                    <td>
                        <asp:TextBox ID="tb_CustomerMobileNumber" runat="server" />
                        <asp:RegularExpressionValidator ID="RegularExpressionValidator5" runat="server" ControlToValidate="tb_CustomerMobileNumber" ValidationExpression="^\d{1,11}$" ErrorMessage="1-11 digits" EnableClientScript="false" Display="Dynamic" />
                    </td>
                </tr>
            </table>
            <asp:Button ID="btCreateItem" runat="server" Text="Save" OnClick="btCreateItem_Click" />
            <asp:Button ID="btnDeleteItem" runat="server" Text="Delete" OnClick="btDeleteItem_Click" Visible="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
