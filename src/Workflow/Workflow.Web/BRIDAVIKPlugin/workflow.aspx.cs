/*
 * Checks, on load, that the task given by the taskID request value is running and that one of the
 * current users is its executor. Each failed check appends a message to sErrorInfo, so an empty
 * sErrorInfo afterwards means both checks passed.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using VALRELIO.Workflow.Tasks.Entities;
using VALRELIO.Workflow.Tasks.Services;
using VALRELIO.Runtime.DataObject.Enums;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Workflow.Orgs;

namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class BRIDAVIKPlugin_Workflow : System.Web.UI.Page
    {
        /// <summary>
        /// Stays empty when all checks pass; messages from failed checks are joined with
        /// &lt;br&gt;.
        /// </summary>
        public string sErrorInfo = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // int.Parse throws if taskID is absent or is not a whole number.
            int nTaskID = int.Parse(Request["taskID"]);

            ITaskService tService = ServiceFactory.GetService<ITaskService>();
            VALRELIO.Workflow.Tasks.Entities.Task Instance = tService.GetEntity(nTaskID);
            if (Instance.Status != TaskStatus.Running)
            {
                sErrorInfo = "任务状态不是正在处理。";
            }

            //判断自己是否是处理人
            bool bHasCurrentUser = false;
            List<OrgObject> list = OrgUtils.GetCurrentUsers();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Name == Instance.ExecutorName)
                {
                    bHasCurrentUser = true;
                    break;
                }
                //按名称拆分
                string[] ss = list[i].FullName.Split('/');
                // A FullName of A/B/C matches an executor named B.
                foreach (string s in ss)
                {
                    if (s == Instance.ExecutorName)
                    {
                        bHasCurrentUser = true;
                        break;
                    }
                }
                // The break above leaves only the foreach, so this one ends the outer loop.
                if (bHasCurrentUser)
                {
                    break;
                }
            }

            if (!bHasCurrentUser)
            {
                sErrorInfo += (sErrorInfo == "" ? "" : "<br>") + "你不是任务的处理人。";
            }
        }
    }
}
