namespace VALRELIO.Workflow.Web.Workflow {
    
    
    public partial class BRIDAVIKPlugin_Test {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
