<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Workflow.Dialog_OrgSelect" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>frmSelect</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
