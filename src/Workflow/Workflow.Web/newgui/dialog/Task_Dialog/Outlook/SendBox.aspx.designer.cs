namespace VALRELIO.Workflow.Web.Workflow {    
    public partial class Dialog_SendTask_Outlook {        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
