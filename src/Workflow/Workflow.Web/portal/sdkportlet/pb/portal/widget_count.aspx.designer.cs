namespace VALRELIO.Workflow.Web.Workflow.GxtPortal {
    
    
    public partial class TaskListCount {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
