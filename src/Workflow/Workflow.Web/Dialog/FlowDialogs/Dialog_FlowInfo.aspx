<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.Dialog_FlowInfo" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Dialog_FlowInfo</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
