/*
 * Code-behind whose load handler does nothing, so the page shows only what its markup defines.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class Workflow_CallDemo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
