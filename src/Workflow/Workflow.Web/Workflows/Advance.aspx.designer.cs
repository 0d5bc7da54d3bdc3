namespace VALRELIO.Workflow.Web.Task {
    
    
    public partial class Process {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
