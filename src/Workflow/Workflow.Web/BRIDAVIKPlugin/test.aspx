<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.BRIDAVIKPlugin_Test" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>test</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
