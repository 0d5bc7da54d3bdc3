<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.Dialog_SetAnnotate" %>
<%@ Register Assembly="VALRELIO.Web" Namespace="VALRELIO.Runtime.WebControls" TagPrefix="vr" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Dialog_SetAnnotate</title>
</head>
<body>
    <form id="form1" runat="server">
        <vr:ResourceManager ID="ResourceManager1" runat="server" />
    </form>
</body>
</html>
