namespace VALRELIO.Runtime.WebUI.Query
{
    // 查询计划：任务分类，及从第 Start 行（0 起）取 Limit 行
    public class QueryPlan
    {
        public string TaskType { get; set; }
        public int Start { get; set; }
        public int Limit { get; set; }
    }
}
