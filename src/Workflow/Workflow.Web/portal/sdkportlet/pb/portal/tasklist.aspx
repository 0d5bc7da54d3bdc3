<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.TaskList_MiniPortal" %>
<%@ Register Assembly="VALRELIO.Web" Namespace="VALRELIO.Runtime.WebControls" TagPrefix="vr" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>tasklist</title>
</head>
<body>
    <form id="form1" runat="server">
        <vr:ResourceManager ID="ResourceManager1" runat="server" />
    </form>
</body>
</html>
