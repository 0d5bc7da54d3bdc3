/*
 * Page class whose Page_Load is empty; it declares the controls Head1, ResourceManager1 and form1,
 * and loading runs no server logic of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VALRELIO.Workflow.Tasks.Entities;
using VALRELIO.Workflow.Instances.Entities;
using VALRELIO.Services.Identification.Context;

namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class Dialog_SetAnnotate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
