/*
 * Page class for an Outlook-style send dialog whose Page_Load is empty, so loading runs no server
 * logic of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Ext.Net;

namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class Dialog_SendTask_Outlook : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
