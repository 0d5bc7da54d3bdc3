// 工作流引擎的替身（引擎本身不在此重建）：门户中的一条待办或待阅
using System;

namespace VALRELIO.Workflow.TaskMessage.Entities
{
    public class TaskPortalQuery
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string HotKey { get; set; }
        // 待办为任务实体的类型（Name 为 "Task"），待阅为本类型
        public Type Type { get; set; }
        public DateTime LimitTime { get; set; }
        public DateTime StarTime { get; set; }
        public string CreatorName { get; set; }
    }
}
