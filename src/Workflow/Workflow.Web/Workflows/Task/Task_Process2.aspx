<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.Task_Process2" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Task_Process2</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
