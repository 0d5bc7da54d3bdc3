// 工作流引擎的替身（引擎本身不在此重建）：任务实体，即 T_WF_TASK 的一行
namespace VALRELIO.Workflow.Tasks.Entities
{
    public class Task
    {
        public TaskStatus Status { get; set; }
        public string ExecutorName { get; set; }
    }
}
