<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Dialog.AdvanceFilter" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>CommonInfoSelector</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
