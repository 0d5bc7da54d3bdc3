namespace VALRELIO.Workflow.Web.Workflow {
    
    
    public partial class Workflow {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
