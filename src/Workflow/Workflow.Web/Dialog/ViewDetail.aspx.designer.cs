namespace VALRELIO.Workflow.Web.Dialog {
    
    
    public partial class ViewDetail {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
