<%@ Page Language="C#" Inherits="VALRELIO.Development.Web.Index" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= sDocumentTitle %></title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="loginUserInfo"><%= sLoginUserInfo %></div>
        <a id="signOut" href="#"><%= sSignOutHint %></a>
        <h2 id="standardModule"><%= sStandardModuleTitle %></h2>
        <h2 id="customModule"><%= sCustomModuleTitle %></h2>
    </form>
</body>
</html>
