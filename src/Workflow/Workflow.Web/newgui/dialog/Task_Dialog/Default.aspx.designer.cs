namespace VALRELIO.Workflow.Web.Workflow {
    
    
    public partial class Dialog_SendTask_Default {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
