// 工作流引擎的替身（引擎本身不在此重建）：任务服务
using VALRELIO.Workflow.Tasks.Entities;

namespace VALRELIO.Workflow.Tasks.Services
{
    public interface ITaskService
    {
        VALRELIO.Workflow.Tasks.Entities.Task GetEntity(int taskId);
    }
}
