// 工作流引擎的替身（引擎本身不在此重建）：启动流程即在 T_WF_TASK 中插入流程的第一个任务，由当前登录用户处理
using System.Data;
using VALRELIO.Runtime.DataService;
using VALRELIO.Services.Identification;

namespace VALRELIO.Workflow.Processes.Services
{
    public class ServiceUtils
    {
        public static void StartProcess(string processCode, int version, string name, string businessId)
        {
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_workflow", "SELECT MAX(F_FLOW_ID) AS F_FLOW_ID FROM T_WF_TASK");
            int iFlowID = ds.Tables[0].Rows[0].IsNull("F_FLOW_ID") ? 1 : int.Parse(ds.Tables[0].Rows[0]["F_FLOW_ID"].ToString()) + 1;

            SessionContext current = SessionContext.Current;
            string sql = "INSERT INTO T_WF_TASK(F_FLOW_ID, F_PROCESS_CODE, F_PROCESS_VER, F_NAME, F_BUSINESS_ID, F_STATUS, F_EXECUTOR_ID, F_EXECUTOR_NAME) VALUES(:F_FLOW_ID, :F_PROCESS_CODE, :F_PROCESS_VER, :F_NAME, :F_BUSINESS_ID, 'Running', :F_EXECUTOR_ID, :F_EXECUTOR_NAME)";
            GSqlDataAccess.ExecuteNonQuery("valrelio_workflow", sql,
                new DataParameter("@F_FLOW_ID", iFlowID, DbType.Int32),
                new DataParameter("@F_PROCESS_CODE", processCode, DbType.AnsiString),
                new DataParameter("@F_PROCESS_VER", version, DbType.Int32),
                new DataParameter("@F_NAME", name, DbType.String),
                new DataParameter("@F_BUSINESS_ID", businessId, DbType.AnsiString),
                new DataParameter("@F_EXECUTOR_ID", current.UserID + ".S", DbType.AnsiString),
                new DataParameter("@F_EXECUTOR_NAME", current.UserName, DbType.String));
        }
    }
}
