<%@ Page Language="C#" Inherits="VALRELIO.Development.Web.Development.Development_Test" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Development Test</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="rootPath"><%= sRootPath %></div>
    </form>
</body>
</html>
