<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ItemDetails.aspx.cs" Inherits="RtgsWeb.Outward.ItemDetails" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>Item Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UPCheckItem" runat="server">
            <ContentTemplate>
                <input type="hidden" id="cheque_id" runat="server" />
                <p><asp:Label ID="Label3" runat="server" Text="Trace Number:" /> <asp:Label ID="LabelTraceNumber" runat="server" /></p>
                <h3>Receiver</h3>
                <asp:GridView ID="gridviewReceiver" runat="server" AutoGenerateColumns="false" ShowHeader="false">
                    <Columns>
                        <asp:BoundField DataField="Name" />
                        <asp:BoundField DataField="Value" />
                    </Columns>
                </asp:GridView>
                <h3>Originator</h3>
                <asp:GridView ID="gridviewOriginator" runat="server" AutoGenerateColumns="false" ShowHeader="false">
                    <Columns>
                        <asp:BoundField DataField="Name" />
                        <asp:BoundField DataField="Value" />
                    </Columns>
                </asp:GridView>
                <p>
                    <asp:Label ID="Label1" runat="server" Text="Return Reason:" />
                    <asp:DropDownList ID="comboRejectReasons" runat="server" DataTextField="Name" DataValueField="Code" />
                </p>
                <asp:Panel ID="PanelError" runat="server" Visible="false">
                    <asp:Label ID="labelError" runat="server" />
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
