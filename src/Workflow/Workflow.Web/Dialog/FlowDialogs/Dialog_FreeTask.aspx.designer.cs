namespace VALRELIO.Workflow.Web.Dialog
{
    public partial class FreeTask
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
