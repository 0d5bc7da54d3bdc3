// 工作流引擎的替身（引擎本身不在此重建）：任务消息，读写 T_WF_TASK
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Newtonsoft.Json.Linq;
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.WebUI;
using VALRELIO.Runtime.WebUI.Query;
using VALRELIO.Services.Identification;
using VALRELIO.Workflow.Biz.TaskMessage.Controllers.Result;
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

        private static int CountTasks(string taskType, string executorId)
        {
            string sql = string.Format("SELECT COUNT(1) AS F_COUNT FROM T_WF_TASK WHERE F_EXECUTOR_ID=:F_EXECUTOR_ID AND {0}", GetTaskTypeCondition(taskType));
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_workflow", sql, new DataParameter("@F_EXECUTOR_ID", executorId, DbType.AnsiString));
            return int.Parse(ds.Tables[0].Rows[0]["F_COUNT"].ToString());
        }

        public string GetTaskListCountForGXT_SQL(string taskType, string userId, string appName)
        {
            return string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><result><CountInfo Count=\"{0}\" CollAppModuleSign=\"{1}\" /></result>", CountTasks(taskType, userId), System.Security.SecurityElement.Escape(appName));
        }

        public TaskPortalQuery[] GetTaskListForPortal_SQL(string taskType, string userId, int top)
        {
            string sExecutorID = userId ?? GetExecutorID();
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

        private static DataRow GetTaskRow(long taskId)
        {
            string sql = string.Format("SELECT * FROM T_WF_TASK WHERE F_ID={0}", taskId);
            return GSqlDataAccess.SelectDataSet("valrelio_workflow", sql).Tables[0].Rows[0];
        }

        // 任务的热键（JSON 数组）
        private static JArray GetHotKeys(DataRow dr)
        {
            return dr.IsNull("F_HOT_KEY") ? new JArray() : JArray.Parse(dr["F_HOT_KEY"].ToString());
        }

        private static string GetExecutorID()
        {
            return SessionContext.Current.UserID + ".S";
        }

        public UserInfo GetUserInfo()
        {
            UserInfo info = new UserInfo();
            info.OrgFilter = GetExecutorID();
            info.UserData = SessionContext.Current.UserName;
            return info;
        }

        // 正在处理的任务可以执行其热键的操作
        public CanOperation GetTaskCanProcess(int taskId)
        {
            DataRow dr = GetTaskRow(taskId);
            List<string> operations = new List<string>();
            if (dr["F_STATUS"].ToString() == "Running")
            {
                foreach (JToken hk in GetHotKeys(dr))
                {
                    operations.Add((string)hk["Id"]);
                }
            }
            CanOperation result = new CanOperation();
            result.Status = dr["F_STATUS"].ToString();
            result.Operations = operations.ToArray();
            return result;
        }

        public object GetTaskContent(int taskId)
        {
            DataRow dr = GetTaskRow(taskId);
            return dr.IsNull("F_CONTENT") ? null : dr["F_CONTENT"];
        }

        public TaskURL GetTaskURL(int taskId)
        {
            TaskURL url = new TaskURL();
            url.URL = GetTaskRow(taskId)["F_URL"].ToString();
            return url;
        }

        public AnnotateTemplate GetAnnotateTemplate(int taskId)
        {
            AnnotateTemplate template = new AnnotateTemplate();
            template.Name = GetTaskRow(taskId)["F_ANNOTATE_TEMPLATE"].ToString();
            return template;
        }

        public Annotate GetAnnotate(int taskId)
        {
            DataRow dr = GetTaskRow(taskId);
            Annotate annotate = new Annotate();
            annotate.Title = dr["F_ANNOTATE_TITLE"].ToString();
            annotate.Content = dr["F_ANNOTATE_CONTENT"].ToString();
            return annotate;
        }

        public void SetAnnotate(int taskId, string title, string content)
        {
            string sql = "UPDATE T_WF_TASK SET F_ANNOTATE_TITLE=:F_ANNOTATE_TITLE, F_ANNOTATE_CONTENT=:F_ANNOTATE_CONTENT WHERE F_ID=:F_ID";
            GSqlDataAccess.ExecuteNonQuery("valrelio_workflow", sql,
                new DataParameter("@F_ANNOTATE_TITLE", title, DbType.String),
                new DataParameter("@F_ANNOTATE_CONTENT", content, DbType.String),
                new DataParameter("@F_ID", taskId, DbType.Int32));
        }

        // 任务热键所定义的操作结果个数
        public int GetOperCode(long taskId)
        {
            return GetHotKeys(GetTaskRow(taskId)).Count;
        }

        public IWebUIPager GetTaskList(QueryPlan plan)
        {
            string sql = string.Format("SELECT TOP {0} OFFSET {1} F_ID, F_NAME, F_KIND, F_STATUS, F_CREATOR_NAME, F_START_TIME, F_LIMIT_TIME FROM T_WF_TASK WHERE F_EXECUTOR_ID=:F_EXECUTOR_ID AND {2} ORDER BY F_START_TIME DESC, F_ID DESC", plan.Limit, plan.Start + 1, GetTaskTypeCondition(plan.TaskType));
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_workflow", sql, new DataParameter("@F_EXECUTOR_ID", GetExecutorID(), DbType.AnsiString));
            return new WebUIPager(GetTaskListCount(plan), ds.Tables[0]);
        }

        public int GetTaskListCount(QueryPlan plan)
        {
            return CountTasks(plan.TaskType, GetExecutorID());
        }

        // 任务中心配置 configName 中，登录语言的配置数据里名为 objectName 的节点
        public string GetTaskConterConfig(string objectName, string configName)
        {
            string sLanguage = SessionContext.Current.LangID == 9 ? "en_US" : (SessionContext.Current.LangID == 1028 ? "zh_TW" : "zh_CN");
            string sql = string.Format("SELECT F_CONFIG_DATA_{0} AS F_CONFIG_DATA FROM T_WF_TASK_CENTER_CONFIG WHERE F_NAME=:F_NAME AND F_DELETED=0", sLanguage);
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_workflow", sql, new DataParameter("@F_NAME", configName, DbType.String));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ds.Tables[0].Rows[0]["F_CONFIG_DATA"].ToString());
            XmlNode node = doc.DocumentElement.SelectSingleNode("descendant-or-self::" + objectName);
            return node == null ? "" : node.OuterXml;
        }
    }
}
