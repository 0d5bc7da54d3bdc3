<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.Workflow_Count" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Workflow_Count</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
