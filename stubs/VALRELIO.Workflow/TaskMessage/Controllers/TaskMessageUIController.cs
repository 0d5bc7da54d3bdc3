// 工作流引擎的替身（引擎本身不在此重建）：任务消息，读写 T_WF_TASK
using System;
using System.Collections.Generic;
using System.Data;
using VALRELIO.Runtime.DataService;
using VALRELIO.Services.Identification;
using VALRELIO.Workflow.TaskMessage.Entities;

namespace VALRELIO.Workflow.TaskMessage.Controllers
{
    public class TaskMessageUIController
    {
        // 任务分类：F_KIND 为 Task（待办）或 Read（待阅），F_STATUS 为 Running 时未完成
        private static string GetTaskTypeCondition(string taskType)
        {
            switch (taskType)
            {
                case "todo": return "F_KIND='Task' AND F_STATUS='Running'";
                case "toread": return "F_KIND='Read' AND F_STATUS='Running'";
                case "todoandread": return "F_STATUS='Running'";
                case "processed": return "F_KIND='Task' AND F_STATUS<>'Running'";
                case "haveread": return "F_KIND='Read' AND F_STATUS<>'Running'";
                case "proceandhaveread": return "F_STATUS<>'Running'";
            }
            throw new ArgumentException(string.Format("Unknown task type: {0}", taskType));
        }

        public string GetTaskListCountForGXT_SQL(string taskType, string userId, string appName)
        {
            string sql = string.Format("SELECT COUNT(1) AS F_COUNT FROM T_WF_TASK WHERE F_EXECUTOR_ID=:F_EXECUTOR_ID AND {0}", GetTaskTypeCondition(taskType));
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_workflow", sql, new DataParameter("@F_EXECUTOR_ID", userId, DbType.AnsiString));
            return string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><result><CountInfo Count=\"{0}\" CollAppModuleSign=\"{1}\" /></result>", ds.Tables[0].Rows[0]["F_COUNT"], appName);
        }

        public TaskPortalQuery[] GetTaskListForPortal_SQL(string taskType, string userId, int top)
        {
            string sExecutorID = userId ?? SessionContext.Current.UserID + ".S";
            string sql = string.Format("SELECT TOP {0} F_ID, F_NAME, F_HOT_KEY, F_KIND, F_LIMIT_TIME, F_START_TIME, F_CREATOR_NAME FROM T_WF_TASK WHERE F_EXECUTOR_ID=:F_EXECUTOR_ID AND {1} ORDER BY F_START_TIME DESC, F_ID DESC", top, GetTaskTypeCondition(taskType));
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_workflow", sql, new DataParameter("@F_EXECUTOR_ID", sExecutorID, DbType.AnsiString));
            List<TaskPortalQuery> list = new List<TaskPortalQuery>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                TaskPortalQuery query = new TaskPortalQuery();
                query.ID = int.Parse(dr["F_ID"].ToString());
                query.Name = dr["F_NAME"].ToString();
                query.HotKey = dr["F_HOT_KEY"].ToString();
                query.Type = dr["F_KIND"].ToString() == "Task" ? typeof(VALRELIO.Workflow.Tasks.Entities.Task) : typeof(TaskPortalQuery);
                query.LimitTime = dr.IsNull("F_LIMIT_TIME") ? DateTime.MinValue : (DateTime)dr["F_LIMIT_TIME"];
                query.StarTime = (DateTime)dr["F_START_TIME"];
                query.CreatorName = dr["F_CREATOR_NAME"].ToString();
                list.Add(query);
            }
            return list.ToArray();
        }
    }
}
