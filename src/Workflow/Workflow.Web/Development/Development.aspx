<%@ Page Language="C#" Inherits="VALRELIO.Development.Web.Development.Development" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Development</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
