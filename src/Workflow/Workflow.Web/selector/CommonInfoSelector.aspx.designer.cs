namespace VALRELIO.Workflow.Web.Dialog
{
    public partial class AdvanceFilter
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
