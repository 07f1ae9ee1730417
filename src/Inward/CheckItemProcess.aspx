<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CheckItemProcess.aspx.cs" Inherits="RtgsWeb.Inward.CheckItemProcess" %>
<!DOCTYPE html>
<html>
<head>
    <title>Check inward item</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
        <asp:UpdatePanel ID="UPCheckItem" runat="server">
            <ContentTemplate>
                <input type="hidden" id="cheque_id" runat="server" />
                <h3><asp:Label ID="Label3" runat="server" Text="Transaction ID:" />
                    <asp:Label ID="LabelTraceNumber" runat="server" /></h3>
                <table>
                    <tr>
                        <td>
                            Receiver
                            <asp:GridView ID="gridviewReceiver" runat="server" AutoGenerateColumns="false" ShowHeader="false">
                                <Columns>
                                    <asp:BoundField DataField="Name" />
                                    <asp:BoundField DataField="Value" />
                                </Columns>
                            </asp:GridView>
                        </td>
                        <td>
                            Originator
                            <asp:GridView ID="gridviewOriginator" runat="server" AutoGenerateColumns="false" ShowHeader="false">
                                <Columns>
                                    <asp:BoundField DataField="Name" />
                                    <asp:BoundField DataField="Value" />
                                </Columns>
                            </asp:GridView>
                        </td>
                        <td>
                            Return
                            <asp:GridView ID="gridviewReturnGenerated" runat="server" AutoGenerateColumns="false" ShowHeader="false">
                                <Columns>
                                    <asp:BoundField DataField="Name" />
                                    <asp:BoundField DataField="Value" />
                                </Columns>
                            </asp:GridView>
                        </td>
                    </tr>
                </table>
                <table id="tableReturnEntry" runat="server">
                    <tr>
                        <td><asp:Label ID="Label1" runat="server" Text="Return reason" /></td>
                        <td>
                            <asp:DropDownList ID="comboRejectReasons" runat="server" DataTextField="Name" DataValueField="Code" />
                        </td>
                    </tr>
                    <tr>
                        <td></td>
                        <td>
                            <asp:Button ID="btnAccept" runat="server" Text="Accept" OnClick="ProcessEdrItem" />
                            <asp:Button ID="Return" runat="server" Text="Return" OnClick="ProcessEdrItem" />
                        </td>
                    </tr>
                </table>
                <asp:Panel ID="PanelError" runat="server">
                    <asp:Label ID="labelError" runat="server" />
                </asp:Panel>
                <p><a href="CheckItem.aspx">Back to list</a></p>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
