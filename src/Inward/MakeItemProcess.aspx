<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MakeItemProcess.aspx.cs" Inherits="RtgsWeb.Inward.MakeItemProcess" %>
<!DOCTYPE html>
<html>
<head>
    <title>Return inward item</title>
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
                    </tr>
                </table>
                <p>
                    <asp:Label ID="Label1" runat="server" Text="Return reason" />
                    <asp:DropDownList ID="comboRejectReasons" runat="server" DataTextField="Name" DataValueField="Code" />
                    <asp:Button ID="Return" runat="server" Text="Return" OnClick="ProcessEdrItem" />
                </p>
                <asp:Panel ID="PanelError" runat="server">
                    <asp:Label ID="labelError" runat="server" />
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
