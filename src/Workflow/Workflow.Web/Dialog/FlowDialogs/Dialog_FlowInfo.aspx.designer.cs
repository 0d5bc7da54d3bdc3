namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class Dialog_FlowInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
