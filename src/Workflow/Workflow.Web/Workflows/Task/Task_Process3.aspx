<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.Task_Process3" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Task_Process3</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
