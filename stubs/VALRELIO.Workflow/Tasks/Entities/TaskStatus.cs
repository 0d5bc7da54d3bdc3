// 工作流引擎的替身（引擎本身不在此重建）：任务状态，即 T_WF_TASK.F_STATUS
namespace VALRELIO.Workflow.Tasks.Entities
{
    public enum TaskStatus
    {
        Running,
        Finished
    }
}
