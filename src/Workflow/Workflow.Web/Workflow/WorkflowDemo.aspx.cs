/*
 * Non-partial page class whose Page_Load handler performs no work at all.
 */
using System;
using System.Web;
using System.Web.UI;

namespace VALRELIO.Workflow.Web.Workflow
{
    public class WorkflowDemo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
