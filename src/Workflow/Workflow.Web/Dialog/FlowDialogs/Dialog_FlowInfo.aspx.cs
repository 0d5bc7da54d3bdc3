/*
 * Code-behind for the Dialog_FlowInfo page; Page_Load is empty, so no server code runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class Dialog_FlowInfo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
