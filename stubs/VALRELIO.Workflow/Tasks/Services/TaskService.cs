// 工作流引擎的替身（引擎本身不在此重建）：从 T_WF_TASK 读取任务
using System;
using System.Data;
using VALRELIO.Runtime.DataService;
using VALRELIO.Workflow.Tasks.Entities;

namespace VALRELIO.Workflow.Tasks.Services
{
    public class TaskService : ITaskService
    {
        public VALRELIO.Workflow.Tasks.Entities.Task GetEntity(int taskId)
        {
            string sql = string.Format("SELECT F_STATUS, F_EXECUTOR_NAME FROM T_WF_TASK WHERE F_ID={0}", taskId);
            DataRow dr = GSqlDataAccess.SelectDataSet("valrelio_workflow", sql).Tables[0].Rows[0];
            VALRELIO.Workflow.Tasks.Entities.Task task = new VALRELIO.Workflow.Tasks.Entities.Task();
            task.Status = (TaskStatus)Enum.Parse(typeof(TaskStatus), dr["F_STATUS"].ToString());
            task.ExecutorName = dr["F_EXECUTOR_NAME"].ToString();
            return task;
        }
    }
}
