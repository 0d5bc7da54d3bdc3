<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.GXT_Workflow_Demo" %>
<%@ Register Assembly="VALRELIO.Web" Namespace="VALRELIO.Runtime.WebControls" TagPrefix="vr" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>ixsanix_demo</title>
</head>
<body>
    <form id="form1" runat="server">
        <vr:ResourceManager ID="ResourceManager1" runat="server" />
        <asp:Button ID="Button1" runat="server" Text="Button1" OnClick="Button1_Click" />
        <asp:Button ID="Button2" runat="server" Text="Button2" />
        <asp:Button ID="Button3" runat="server" Text="Button3" />
    </form>
</body>
</html>
