<%@ WebHandler Language="C#" Class="VALRELIO.Development.Web.Development1" %>
