<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="CheckItem.aspx.cs" Inherits="RtgsWeb.Inward.CheckItem" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Inward items to check</h2>
    <asp:UpdatePanel ID="downloadICE" runat="server">
        <ContentTemplate>
            <asp:Button ID="ButtonTxList" runat="server" Text="Refresh" OnClick="ButtonTxListClick" />
            <asp:LinkButton ID="PostBack" runat="server" Text="Reload" OnClick="PbClick" />
            <div id="divEFTItemList" runat="server">
                <asp:GridView ID="gridviewTxList" runat="server" AutoGenerateColumns="true">
                    <Columns>
                        <asp:HyperLinkField Text="Check" DataNavigateUrlFields="EdrInId" DataNavigateUrlFormatString="CheckItemProcess.aspx?edrId={0}" Target="_blank" />
                    </Columns>
                </asp:GridView>
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
