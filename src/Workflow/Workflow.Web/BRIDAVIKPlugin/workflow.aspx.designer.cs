namespace VALRELIO.Workflow.Web.Workflow {
    
    
    public partial class BRIDAVIKPlugin_Workflow {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
