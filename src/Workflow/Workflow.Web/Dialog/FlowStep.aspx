<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Dialog.FlowStep" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>FlowStep</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
