<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.WorkflowDemo" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>WorkflowDemo</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
