<%@ Page Language="C#" Inherits="VALRELIO.Workflow.Web.Dialog.FlowTrack" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>FlowTrack</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
