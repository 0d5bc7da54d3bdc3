namespace VALRELIO.Workflow.Web.Dialog
{
    public partial class FlowStep
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
