namespace VALRELIO.Workflow.Web.Workflow {
    
    
    public partial class GXT_Workflow_Demo {
        
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        protected global::VALRELIO.Runtime.WebControls.ResourceManager ResourceManager1;
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        protected global::System.Web.UI.WebControls.Button Button1;
        
        protected global::System.Web.UI.WebControls.Button Button2;
        
        protected global::System.Web.UI.WebControls.Button Button3;
    }
}
