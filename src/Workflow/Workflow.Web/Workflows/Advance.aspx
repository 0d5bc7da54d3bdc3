<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Task.Process" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Advance</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
