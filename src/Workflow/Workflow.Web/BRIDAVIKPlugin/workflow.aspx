<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.BRIDAVIKPlugin_Workflow" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>workflow</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="errorInfo"><%= sErrorInfo %></div>
    </form>
</body>
</html>
