// 工作流引擎的替身（引擎本身不在此重建）：引擎操作返回的任务，只说明收到的调用
namespace VALRELIO.Workflow.Tasks
{
    public class Task
    {
        private string sCall;

        public Task(string call)
        {
            sCall = call;
        }

        public override string ToString()
        {
            return sCall;
        }
    }
}
