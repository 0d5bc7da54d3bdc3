// 工作流引擎的替身（引擎本身不在此重建）：任务消息的结果
namespace VALRELIO.Workflow.Biz.TaskMessage.Controllers.Result
{
    public class CanOperation
    {
        public string Status { get; set; }
        public string[] Operations { get; set; }
    }
}
