/*
 * Writes only a task count as the response body, for the session user or for a user found through
 * a temporary token, filtered by task type and application name.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;

namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class Workflow_Count : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {            // tasktype 当前任务显示的分类 todo 待办，done已办
            string tasktype = Request["tasktype"] != null ? Request["tasktype"].ToString() : "todo";

             //后台自己获取 token  tmpToken  用于获取用户信息，用于HTTP和HTTPS切换时登录验证。
            string tempToken = Request["tmpToken"] != null ? Request["tmpToken"].ToString() : "";

            //Session的用户ＩＤ
            string sessionuid = VALRELIO.Services.Identification.SessionContext.Current != null ? string.Format("{0}.S", VALRELIO.Services.Identification.SessionContext.Current.UserID) : "";

            //要查询的应用程序
            string appname = Request["collappname"] != null ? Request["collappname"].ToString() : "";

            //根据TOKEN查询出该用户
            VALRELIO.Services.Identification.User.IUserToken it = VALRELIO.Services.Identification.Client.Authentication.Instance.GetTokenByTempCredential(tempToken);

            // A user resolved from the token replaces the session user. Either way the ID gets a
            // .S suffix, so user 42 becomes 42.S.
            if (it != null)
            {
                sessionuid = string.Format("{0}.S", it.UserID);
            }

            VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController tm = new VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController();
            // The controller returns the count already as a string, which is written unchanged.
            string count = tm.GetTaskListCountForGXT_SQL(tasktype, sessionuid, appname);
            Response.Write(count);
            // Response.End stops the page here, so no page markup follows the count in the body.
            Response.End();
        }
    }
}
