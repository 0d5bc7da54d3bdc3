/*
 * Code-behind for the FlowTrack page; Page_Load is empty, so no server code runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VALRELIO.Workflow.Web.Dialog
{
    public partial class FlowTrack : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
