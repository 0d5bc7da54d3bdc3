<%@ WebHandler Language="C#" Class="VALRELIO.Workflow.Web.Development.WorkflowHandler" %>
