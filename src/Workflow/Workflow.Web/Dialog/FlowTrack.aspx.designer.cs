namespace VALRELIO.Workflow.Web.Dialog
{
    public partial class FlowTrack
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
