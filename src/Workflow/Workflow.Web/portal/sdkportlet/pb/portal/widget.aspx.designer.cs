namespace VALRELIO.Workflow.Web.Workflow {
    
    
    public partial class TaskWidget {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
