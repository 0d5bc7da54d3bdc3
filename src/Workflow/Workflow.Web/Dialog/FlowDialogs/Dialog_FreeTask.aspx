<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Dialog.FreeTask" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Dialog_FreeTask</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
