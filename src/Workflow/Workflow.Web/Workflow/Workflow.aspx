<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.Workflow" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Workflow</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
