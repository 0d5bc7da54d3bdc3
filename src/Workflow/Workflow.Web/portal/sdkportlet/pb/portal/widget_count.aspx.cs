/*
 * Returns a portal module's task count as a raw response. The user is taken from a temporary
 * credential or, failing that, from the current session when a test parameter is present. Either
 * way, tasktype, the user ID with a .S suffix and collappname go to the controller, and its string
 * reply is written. Otherwise an XML result with Count -1 is written.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VALRELIO.Services.Identification.Client;
using VALRELIO.Workflow.TaskMessage.Controllers;

namespace VALRELIO.Workflow.Web.Workflow.GxtPortal
{
    public partial class TaskListCount : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string ttype = (Request["tasktype"] != null ? Request["tasktype"].ToString() : "todo");
            string tmpToken = (Request["tmpToken"] != null ? Request["tmpToken"].ToString() : "");
            string userID = (Request["userid"] != null ? Request["userid"].ToString() : "");
            string portletid = (Request["collappname"] != null) ? Request["collappname"].ToString() : "";


            VALRELIO.Services.Identification.User.IUserToken token
                = VALRELIO.Services.Identification.Client.Authentication.Instance.GetTokenByTempCredential(tmpToken);

            if (token != null) 
            {
                // A token user ID of 42 becomes 42.S, the form passed to the count query.
                userID = string.Format("{0}.S", token.UserID);
                TaskMessageUIController controller = new TaskMessageUIController();
                string sResponse = controller.GetTaskListCountForGXT_SQL(ttype, userID, portletid);
                Response.Write(sResponse);
            }
            else if (Request["test"] != null && VALRELIO.Services.Identification.SessionContext.Current != null)
            {
                // Reached only when no token was found, the test parameter is present and a
                // session exists.
                userID = string.Format("{0}.S", VALRELIO.Services.Identification.SessionContext.Current.UserID);
                TaskMessageUIController controller = new TaskMessageUIController();
                string sResponse = controller.GetTaskListCountForGXT_SQL(ttype, userID, portletid);
                Response.Write(sResponse);
            }
            else
            {
                // SecurityElement.Escape encodes XML special characters in collappname so the
                // value can sit inside the attribute quotes.
                Response.Write(string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><result><CountInfo Count=\"-1\" CollAppModuleSign=\"{0}\"  errorMessage=\"不存在该 credential 或者已经过期\" /></result>", System.Security.SecurityElement.Escape(portletid)));
            }
            // Response.End stops the page after the single write, so no page markup follows the
            // reply.
            Response.End();
        }
    }
}
