// 工作流引擎的替身（引擎本身不在此重建）：任务控制。调用方传入的 JSON 原样保留；查询返回的只说明收到的调用
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VALRELIO.Workflow.Tasks
{
    public class TaskControl
    {
        private string sCall;

        public TaskControl()
        {
        }

        public TaskControl(string call)
        {
            sCall = call;
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }

        public override string ToString()
        {
            return sCall ?? JsonConvert.SerializeObject(this);
        }
    }
}
