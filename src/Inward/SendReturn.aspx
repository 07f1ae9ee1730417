<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="SendReturn.aspx.cs" Inherits="RtgsWeb.Inward.SendReturn" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Send approved returns</h2>
    <asp:Panel ID="PanelError" runat="server">
        <asp:Label ID="labelError" runat="server" />
    </asp:Panel>
    <asp:Button ID="ButtonTxList" runat="server" Text="Refresh" OnClick="ButtonTxListClick" />
    <asp:LinkButton ID="PostBack" runat="server" Text="Reload" OnClick="PbClick" />
    <div id="divEFTItemList" runat="server">
        <asp:GridView ID="gridviewTxList" runat="server" AutoGenerateColumns="true">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:LinkButton ID="lbSend" runat="server" Text="Send" OnClick="SendReturnItem" />
                        <asp:HiddenField ID="hdEdrInId" runat="server" Value='<%# Eval("EdrInId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
