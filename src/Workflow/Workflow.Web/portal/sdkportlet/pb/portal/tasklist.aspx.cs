/*
 * Page class for a task-list portal page whose Page_Load is empty, leaving only the declared
 * Head1, ResourceManager1 and form1 controls.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VALRELIO.Workflow.TaskMessage.Controllers;
using VALRELIO.Services.Identification.Client;

namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class TaskList_MiniPortal: System.Web.UI.Page 
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
