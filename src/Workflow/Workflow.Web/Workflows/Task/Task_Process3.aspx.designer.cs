namespace VALRELIO.Workflow.Web.Workflow {
    
    
    public partial class Task_Process3 {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
