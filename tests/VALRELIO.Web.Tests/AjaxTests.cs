/*
 * Drives the site's Ajax.ashx handler end to end. Each test sends a Function name plus form fields
 * through a Client bound to the shared SiteFixture, parses the XML reply, and checks it against
 * rows it seeds or reads directly with site.Sql. Two areas are covered: task center configs (tree
 * nodes, add, duplicate, rename, default, delete, restore, per-language data) and the process
 * catalog. Seeded names and IDs carry GUID fragments, which keeps them distinct from other rows in
 * the same tables. Failures are recognised by ErrorCode 1000 with an ErrorMessage, and success by
 * ErrorCode 0.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace VALRELIO.Web.Tests
{
    /// <summary>
    /// xUnit runs classes of one collection one after another and injects the collection's
    /// SiteFixture. The table-wide counts asserted below rely on no other test changing those rows
    /// at the same moment.
    /// </summary>
    [Collection("site")]
    public class AjaxTests
    {
        /// <summary>
        /// ID of the config row these tests treat as the built-in default. It is expected to carry
        /// the default image, to supply the data a new config copies, and to get the default flag
        /// back when another default is deleted.
        /// </summary>
        private const string DefaultConfig = "774d99d7-02bf-42ec-9e27-caeaa699f512";
        private readonly SiteFixture site;
        /// <summary>
        /// Client made without a language argument; ConfigDataIsKeptPerLanguage sets it against one
        /// made for en-US.
        /// </summary>
        private readonly Client client;

        public AjaxTests(SiteFixture site)
        {
            this.site = site;
            client = new Client(site);
        }

        /// <summary>
        /// Sends the pairs as form fields to Ajax.ashx and returns the reply as XML. Every call
        /// here passes Function first to choose the handler's operation.
        /// </summary>
        private XElement Call(params (string, string)[] form)
        {
            return client.Xml("Ajax.ashx", form);
        }

        /// <summary>
        /// Seeds a config with a fresh GUID as ID and only F_ID, F_NAME and F_DELETED set, and
        /// returns that ID. Passing deleted as 1 puts the row straight into the recycle bin.
        /// </summary>
        private string Insert(string name, int deleted = 0)
        {
            var id = System.Guid.NewGuid().ToString();
            site.Sql($"INSERT INTO T_WF_TASK_CENTER_CONFIG(F_ID, F_NAME, F_DELETED) VALUES('{id}', '{name}', {deleted})");
            return id;
        }

        /// <summary>
        /// Asserts the reply is the error form (ErrorCode 1000) and returns its message for
        /// comparison. A success reply with ErrorCode 0 fails here.
        /// </summary>
        private static string Error(XElement r)
        {
            Assert.Equal("1000", (string)r.Element("ErrorCode"));
            return (string)r.Element("ErrorMessage");
        }

        [Fact]
        public void ConfigNodesListConfigsAndRecycleBin()
        {
            // The stored name is deletedName plus "_" and a full GUID, yet the bin listing below
            // must show only deletedName. For example, a row stored as 已删_1a2b3c_<guid> is
            // expected to be shown as 已删_1a2b3c.
            var deletedName = "已删_" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            var deleted = Insert(deletedName + "_" + System.Guid.NewGuid(), 1);

            // nodeID -1 asks for the top level: every config, with the default marked by its own
            // image, followed by the recycle bin.
            var nodes = Call(("Function", "GetTaskCenterConfigNode"), ("nodeID", "-1")).Element("tree").Elements("n").ToList();
            Assert.Equal("defaultTaskCenterConfig.png", (string)nodes.Single(n => (string)n.Attribute("id") == DefaultConfig).Attribute("img"));
            // The bin is the last top-level node and has ID 0. The row seeded above makes it
            // non-empty, hence the full-bin image.
            var recycle = nodes.Last();
            Assert.Equal("0", (string)recycle.Attribute("id"));
            Assert.Equal("回收站", (string)recycle.Attribute("txt"));
            Assert.Equal("recycleFull.png", (string)recycle.Attribute("img"));
            // hc must equal the count of all deleted rows in the table, not just the one seeded
            // here.
            Assert.Equal(site.Sql("SELECT COUNT(1) FROM T_WF_TASK_CENTER_CONFIG WHERE F_DELETED=1"), (string)recycle.Attribute("hc"));

            // Asking for node 0 lists the deleted configs themselves.
            var bin = Call(("Function", "GetTaskCenterConfigNode"), ("nodeID", "0")).Element("tree").Elements("n");
            Assert.Equal(deletedName, (string)bin.Single(n => (string)n.Attribute("id") == deleted).Attribute("txt"));
        }

        [Fact]
        public void AddNumbersTakenNamesAndCopiesDefaultData()
        {
            // The LIKE pattern also removes numbered names such as 新建任务中心配置(2). With none left,
            // numbering starts again from the bare name.
            site.Sql("DELETE FROM T_WF_TASK_CENTER_CONFIG WHERE F_NAME LIKE '新建任务中心配置%'");
            // Gives the default config known zh_CN data, which the new config read at 787 must
            // hold.
            site.Sql($"UPDATE T_WF_TASK_CENTER_CONFIG SET F_CONFIG_DATA_zh_CN='<default/>' WHERE F_ID='{DefaultConfig}'");

            // The first add takes the bare name. The second finds that name taken and gets (2).
            var first = Call(("Function", "AddTaskCenterConfig"));
            var second = Call(("Function", "AddTaskCenterConfig"));
            Assert.Equal("新建任务中心配置", (string)first.Element("configName"));
            Assert.Equal("新建任务中心配置(2)", (string)second.Element("configName"));
            // configID in the reply names the new row, which is then read back directly.
            Assert.Equal("<default/>", site.Sql($"SELECT F_CONFIG_DATA_zh_CN FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID='{(string)second.Element("configID")}'"));

            // A source with its own data shows that duplicating copies from the chosen config, not
            // from the default.
            var source = Insert("源配置" + System.Guid.NewGuid().ToString("N").Substring(0, 6));
            site.Sql($"UPDATE T_WF_TASK_CENTER_CONFIG SET F_CONFIG_DATA_zh_CN='<copy/>' WHERE F_ID='{source}'");
            // The copy is expected to be named like a new config, (3) after the two above, not
            // after the source's name.
            var copy = Call(("Function", "DuplicateTaskCenterConfig"), ("configID", source));
            Assert.Equal("新建任务中心配置(3)", (string)copy.Element("configName"));
            Assert.Equal("<copy/>", site.Sql($"SELECT F_CONFIG_DATA_zh_CN FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID='{(string)copy.Element("configID")}'"));
        }

        [Fact]
        public void RenameAndTakenName()
        {
            var id = Insert("改名前" + System.Guid.NewGuid().ToString("N").Substring(0, 6));
            var other = "另一个" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            // other stays live with F_DELETED 0, so its name counts as taken.
            Insert(other);
            var name = "改名后" + System.Guid.NewGuid().ToString("N").Substring(0, 6);

            // ErrorCode 0 marks success, and the new name is read back through
            // GetTaskCenterConfigName.
            Assert.Equal("0", (string)Call(("Function", "SetTaskCenterConfigName"), ("configID", id), ("configName", name)).Element("ErrorCode"));
            Assert.Equal(name, (string)Call(("Function", "GetTaskCenterConfigName"), ("configID", id)).Element("configName"));
            // Renaming to a name held by another live config is refused, with that name quoted in
            // the message.
            Assert.Equal($"任务中心配置“{other}”已存在。", Error(Call(("Function", "SetTaskCenterConfigName"), ("configID", id), ("configName", other))));
        }

        [Fact]
        public void DeleteRestoreAndEmptyRecycleBin()
        {
            var name = "回收" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            var id = Insert(name);
            // Making id the default is expected to clear the flag on DefaultConfig.
            Call(("Function", "DefaultTaskCenterConfig"), ("configID", id));
            Assert.Equal("1", site.Sql($"SELECT F_DEFAULT FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID='{id}'"));
            Assert.Equal("0", site.Sql($"SELECT F_DEFAULT FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID='{DefaultConfig}'"));

            // Deleting the current default marks it deleted, clears its flag and returns the flag
            // to DefaultConfig. site.Sql is expected to join the two columns with a tab.
            Call(("Function", "DeleteTaskCenterConfig"), ("configID", id));
            Assert.Equal("1\t0", site.Sql($"SELECT F_DELETED, F_DEFAULT FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID='{id}'"));
            Assert.Equal("1", site.Sql($"SELECT F_DEFAULT FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID='{DefaultConfig}'"));
            // Deleting an already deleted config is an error, not a no-op.
            Assert.Equal("该任务中心配置已被删除。", Error(Call(("Function", "DeleteTaskCenterConfig"), ("configID", id))));

            // A live row with the same name makes the restore rename the restored config to
            // name(2).
            Insert(name);
            Call(("Function", "RestoreTaskCenterConfig"), ("configID", id));
            Assert.Equal($"0\t{name}(2)", site.Sql($"SELECT F_DELETED, F_NAME FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID='{id}'"));
            // Restoring a config that is not deleted is likewise an error.
            Assert.Equal("该任务中心配置已被还原。", Error(Call(("Function", "RestoreTaskCenterConfig"), ("configID", id))));

            // After deleting id again, emptying the bin must leave no deleted rows in the whole
            // table.
            Call(("Function", "DeleteTaskCenterConfig"), ("configID", id));
            Call(("Function", "EmptyRecycleTaskCenterConfig"));
            Assert.Equal("0", site.Sql("SELECT COUNT(1) FROM T_WF_TASK_CENTER_CONFIG WHERE F_DELETED=1"));
        }

        [Fact]
        public void ConfigDataIsKeptPerLanguage()
        {
            var id = Insert("语言" + System.Guid.NewGuid().ToString("N").Substring(0, 6));
            // Both clients save different data for the same config. Each must read back only its
            // own, so the data is kept per login language.
            Call(("Function", "SaveTaskCenterConfig"), ("configID", id), ("configData", "<zh/>"));
            var english = new Client(site, "en-US");
            english.Xml("Ajax.ashx", ("Function", "SaveTaskCenterConfig"), ("configID", id), ("configData", "<en/>"));

            Assert.Equal("<zh/>", (string)Call(("Function", "GetTaskCenterConfig"), ("configID", id)).Element("configData"));
            Assert.Equal("<en/>", (string)english.Xml("Ajax.ashx", ("Function", "GetTaskCenterConfig"), ("configID", id)).Element("configData"));
        }

        [Fact]
        public void ProcessCatalog()
        {
            // Six hex characters prefix every seeded ID, code and name, so these rows can be
            // picked out among others in the tables.
            var k = System.Guid.NewGuid().ToString("N").Substring(0, 6);
            // Builds a small tree. Root a has classes b and c with order numbers 1 and 2, and b
            // holds d, a node of kind process. Full codes use dots, and b holds two processes with
            // codes B and A.
            site.Sql($@"INSERT INTO T_WF_PCATALOG(F_ID, F_PID, F_NAME, F_KIND, F_ORDER_NO, F_FULL_CODE, F_FULL_NAME) VALUES
                ('{k}a', NULL, '财务{k}', 'class', 1, 'F{k}', '财务{k}'),
                ('{k}b', '{k}a', '报销', 'class', 1, 'F{k}.E', '财务{k}/报销'),
                ('{k}c', '{k}a', '采购', 'class', 2, 'F{k}.P', '财务{k}/采购'),
                ('{k}d', '{k}b', '差旅', 'process', 1, 'F{k}.E.T', '财务{k}/报销/差旅');
                INSERT INTO T_WF_PROCESS(F_ID, F_CATALOG_ID, F_PROCESS_CODE, F_PROCESS_NAME_en_US, F_PROCESS_NAME_zh_CN) VALUES
                ('{k}1', '{k}b', 'B', 'Travel', '差旅报销'), ('{k}2', '{k}b', 'A', 'Meal', '餐费报销');");

            // hc on root a is expected to be 2, its child classes b and c. codes carries the
            // root's F_FULL_CODE.
            var roots = Call(("Function", "GetCatalogNode"), ("nodeID", "-1")).Element("tree").Elements("n");
            var root = roots.Single(n => (string)n.Attribute("id") == $"{k}a");
            Assert.Equal("2", (string)root.Attribute("hc"));
            Assert.Equal($"F{k}", (string)root.Attribute("codes"));
            // The children of a are expected in the order b, then c.
            Assert.Equal(new[] { $"{k}b", $"{k}c" }, Call(("Function", "GetCatalogNode"), ("nodeID", $"{k}a")).Element("tree").Elements("n").Select(n => (string)n.Attribute("id")));

            // With an empty condition, GetClassTree gives root a the same child count.
            var tree = Call(("Function", "GetClassTree"), ("classID", "-1"), ("condition", "")).Element("tree").Elements("n");
            Assert.Equal("2", (string)tree.Single(n => (string)n.Attribute("id") == $"{k}a").Attribute("hc"));
            // When the condition holds classID pairs, the tree must list exactly those classes, b
            // then c, although c was given first. The other pair x=1 has no effect.
            var picked = Call(("Function", "GetClassTree"), ("classID", "-1"), ("condition", $"x=1&classID={k}c&classID={k}b")).Element("tree").Elements("n");
            Assert.Equal(new[] { $"{k}b", $"{k}c" }, picked.Select(n => (string)n.Attribute("id")));
            // b's only child d is of kind process, and the class tree is expected to show nothing
            // under b.
            var children = Call(("Function", "GetClassTree"), ("classID", $"{k}b"), ("condition", "")).Element("tree").Elements("n");
            Assert.Empty(children);

            // A list holding only a space yields the catch-all entry 全部目录 as the first Table
            // element.
            var all = Call(("Function", "GetCatalogList"), ("catalogIDList", " "));
            Assert.Equal("全部目录", (string)all.Element("Table").Element("F_NAME"));
            // The codes are sent with / where the stored F_FULL_CODE uses dots. Their order is not
            // asserted, so the names are sorted before comparing.
            var list = Call(("Function", "GetCatalogList"), ("catalogIDList", $"F{k}/E,F{k}/P")).Elements("Table");
            Assert.Equal(new[] { $"财务{k}/报销", $"财务{k}/采购" }, list.Select(t => (string)t.Element("F_NAME")).OrderBy(n => n));

            // The default client gets the zh_CN names in F_PROCESS_NAME. Both sides are sorted
            // ordinally because row order is not asserted here.
            var processes = Call(("Function", "GetProcessList"), ("type", "0"), ("classID", $"{k}b")).Elements("Table");
            Assert.Equal(new[] { "差旅报销", "餐费报销" }.OrderBy(n => n, System.StringComparer.Ordinal), processes.Select(t => (string)t.Element("F_PROCESS_NAME")).OrderBy(n => n, System.StringComparer.Ordinal));
            // With sort and dir the rows must follow F_PROCESS_CODE descending, so B comes before
            // A.
            var sorted = Call(("Function", "GetProcessList"), ("type", "0"), ("classID", $"{k}b"), ("sort", "F_PROCESS_CODE"), ("dir", "DESC")).Elements("Table");
            Assert.Equal(new[] { "B", "A" }, sorted.Select(t => (string)t.Element("F_PROCESS_CODE")));

            // For process 1 in class b, the ID and name paths join each ancestor with /, while
            // className is expected to be the root's name, not b's.
            var info = Call(("Function", "GetProcessInfo"), ("id", $"{k}1"));
            Assert.Equal($"{k}a/{k}b", (string)info.Element("classFullID"));
            Assert.Equal($"财务{k}/报销", (string)info.Element("classFullName"));
            Assert.Equal($"财务{k}", (string)info.Element("className"));
        }

        [Fact]
        public void UnknownFunctionIsAnError()
        {
            // An unknown Function gives the standard error, with the name in the message.
            Assert.Equal("找不到函数 Nope。", Error(Call(("Function", "Nope"))));
        }
    }
}
