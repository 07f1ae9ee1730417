<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="GetRoutingNo.aspx.cs" Inherits="RtgsWeb.Outward.GetRoutingNo" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>Routing Number</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <table>
                    <tr>
                        <td>Bank</td>
                        <td><asp:DropDownList ID="DropDownListBank" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListBank_SelectedIndexChanged" /></td>
                    </tr>
                    <tr>
                        <td>Branch</td>
                        <td><asp:DropDownList ID="DropDownListBranch" runat="server" AutoPostBack="true" DataTextField="BranchName" DataValueField="RoutingNo" OnSelectedIndexChanged="DropDownListBranch_SelectedIndexChanged" /></td>
                    </tr>
                    <tr>
                        <td>District</td>
                        <td><asp:Label ID="labelDist" runat="server" /></td>
                    </tr>
                </table>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
            <ProgressTemplate>Loading...</ProgressTemplate>
        </asp:UpdateProgress>
    </form>
</body>
</html>
