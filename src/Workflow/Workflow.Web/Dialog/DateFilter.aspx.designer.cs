namespace VALRELIO.Workflow.Web.Dialog
{
    public partial class DateFilter
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::VALRELIO.Runtime.WebControls.ResourceManager ResourceManager1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
