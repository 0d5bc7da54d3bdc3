<%@ WebHandler Language="C#" Class="VALRELIO.Workflow.Web.Ajax" %>
