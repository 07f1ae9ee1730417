<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="SettlementReport.aspx.cs" Inherits="RtgsWeb.Message.SettlementReport" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager" runat="server" EnablePartialRendering="false" />
    <h2>Settlement report</h2>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    Date (dd/MM/yyyy):
    <asp:TextBox ID="tbsettDate" runat="server" />
    <asp:HiddenField ID="DateHiddenField" runat="server" />
    <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" />
    <asp:Image ID="Image1" runat="server" AlternateText="Calendar" />
    <asp:Button ID="btShow" runat="server" Text="Show" OnClick="btShow_Click" />
    <div id="divbatch" runat="server">
        <asp:GridView ID="gvBalance" runat="server" AutoGenerateColumns="true">
            <Columns>
                <asp:TemplateField HeaderText="Entries">
                    <ItemTemplate>
                        <asp:LinkButton ID="lbDetails" runat="server" Text="Details" OnCommand="lnkDetails"
                            CommandArgument='<%# Eval("Id") + ";" + Eval("Currency") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </div>
    <div id="divEntries" runat="server" visible="false">
        <rsweb:ReportViewer ID="ReportViewer1" runat="server" />
    </div>
</asp:Content>
