// 工作流引擎的替身：引擎的任务操作不在此重建，每个操作只回答它收到的调用
using System.Linq;

namespace VALRELIO.Workflow.Tasks.Controllers
{
    public class RuntimeUIController
    {
        private static string Call(string operation, params object[] args)
        {
            return string.Format("Tasks.RuntimeUIController.{0}({1})", operation, string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())));
        }

        public VALRELIO.Workflow.Tasks.Task Start(TaskControl taskControl)
        {
            return new VALRELIO.Workflow.Tasks.Task(Call("Start", taskControl));
        }

        public TaskControl AdvanceQuery(string user, string orgGroup, string operation)
        {
            return new TaskControl(Call("AdvanceQuery", user, orgGroup, operation));
        }

        public VALRELIO.Workflow.Tasks.Task Advance(string user, string orgGroup, string operation, TaskControl taskControl)
        {
            return new VALRELIO.Workflow.Tasks.Task(Call("Advance", user, orgGroup, operation, taskControl));
        }

        public TaskControl BackQuery(string user, string orgGroup, string operation)
        {
            return new TaskControl(Call("BackQuery", user, orgGroup, operation));
        }

        public VALRELIO.Workflow.Tasks.Task Back(string user, string orgGroup, string operation, TaskControl taskControl)
        {
            return new VALRELIO.Workflow.Tasks.Task(Call("Back", user, orgGroup, operation, taskControl));
        }

        public VALRELIO.Workflow.Tasks.Task Open(string user)
        {
            return new VALRELIO.Workflow.Tasks.Task(Call("Open", user));
        }

        public TaskControl TransQuery(string user)
        {
            return new TaskControl(Call("TransQuery", user));
        }

        public VALRELIO.Workflow.Tasks.Task Trans(string user, string orgGroup, string operation, TaskControl taskControl)
        {
            return new VALRELIO.Workflow.Tasks.Task(Call("Trans", user, orgGroup, operation, taskControl));
        }

        public VALRELIO.Workflow.Tasks.Task Recover(string user)
        {
            return new VALRELIO.Workflow.Tasks.Task(Call("Recover", user));
        }

        public VALRELIO.Workflow.Tasks.Task Finish(string user)
        {
            return new VALRELIO.Workflow.Tasks.Task(Call("Finish", user));
        }

        public VALRELIO.Workflow.Tasks.Task Abort(string user, string orgGroup, string operation, TaskControl taskControl)
        {
            return new VALRELIO.Workflow.Tasks.Task(Call("Abort", user, orgGroup, operation, taskControl));
        }

        public TaskControl AbortQuery(string user, string orgGroup, string operation)
        {
            return new TaskControl(Call("AbortQuery", user, orgGroup, operation));
        }
    }
}
