<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Dialog.ViewDetail" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>ViewDetail</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
