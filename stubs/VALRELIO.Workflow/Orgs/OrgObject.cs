// 工作流引擎的替身（引擎本身不在此重建）：组织对象
namespace VALRELIO.Workflow.Orgs
{
    public class OrgObject
    {
        public string Name { get; set; }
        public string FullName { get; set; }
    }
}
