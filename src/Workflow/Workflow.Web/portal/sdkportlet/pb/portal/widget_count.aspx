<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.GxtPortal.TaskListCount" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>widget_count</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
