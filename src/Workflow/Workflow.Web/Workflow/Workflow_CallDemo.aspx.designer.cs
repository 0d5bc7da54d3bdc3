namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class Workflow_CallDemo
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
