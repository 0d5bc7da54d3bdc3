<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.Workflow_CallDemo" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Workflow_CallDemo</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
