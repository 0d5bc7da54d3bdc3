<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.TaskWidget" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>widget</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
