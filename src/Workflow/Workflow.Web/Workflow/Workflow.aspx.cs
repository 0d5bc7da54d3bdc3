/*
 * Page class whose Page_Load handler is empty and which declares only form1.
 */
using System;
using System.Web;
using System.Web.UI;

namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class Workflow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
