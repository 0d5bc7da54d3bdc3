// 工作流引擎的替身：引擎的流程操作不在此重建；Start 回答它收到的调用，其余什么也不做
using VALRELIO.Workflow.Tasks;

namespace VALRELIO.Workflow.Processes.Controllers
{
    public class RuntimeUIController
    {
        public void StartQuery(string user, int runTag, string businessId)
        {
        }

        public string Start(string user, int runTag, string businessId, TaskControl taskControl)
        {
            return string.Format("Processes.RuntimeUIController.Start({0}, {1}, {2}, {3})", user, runTag, businessId, taskControl == null ? "null" : taskControl.ToString());
        }

        public void Abort(string user, TaskControl taskControl)
        {
        }
    }
}
