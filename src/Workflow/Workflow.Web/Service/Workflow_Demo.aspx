<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.Workflow_Demo" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Workflow Demo</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="TextBox1" runat="server" />
        <asp:TextBox ID="TextBox2" runat="server" />
        <asp:Button ID="Button1" runat="server" Text="Translate" OnClick="Button1_Click" />
        <asp:Label ID="Label1" runat="server" />
        <br />
        <asp:TextBox ID="TextBox3" runat="server" />
        <asp:TextBox ID="TextBox4" runat="server" />
        <asp:Button ID="Button2" runat="server" Text="Button2" />
        <asp:Label ID="Label2" runat="server" />
    </form>
</body>
</html>
