/*
 * Checks the portal task widget, the count pages and the plugin task page, all fed by task rows
 * inserted directly into T_WF_TASK for freshly created users. SignIn creates a user and logs this
 * client in. Task inserts one task with overridable fields and returns its id. Results are read as
 * JSON from the widget or as CountInfo XML from the count pages. Counts are checked both through a
 * temporary credential row and through the session user.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Xunit;

namespace VALRELIO.Web.Tests
{
    [Collection("site")]
    public class PortalTests
    {
        private const string Widget = "portal/sdkportlet/pb/portal/widget.aspx";
        private const string WidgetCount = "portal/sdkportlet/pb/portal/widget_count.aspx";
        private readonly SiteFixture site;
        private readonly Client client;

        public PortalTests(SiteFixture site)
        {
            this.site = site;
            client = new Client(site);
        }

        // 新用户及其登录会话
        private long SignIn()
        {
            var id = site.NewUser("portal");
            client.Get($"Development/Development.ashx?Function=Login&userCode=portal{id}&language=2052");
            return id;
        }

        /// <summary>
        /// The executor id is the user id plus ".S", matching the user link ids. The hot key is
        /// stored as text or NULL. The executor name defaults to the name NewUser gives.
        /// </summary>
        private long Task(long user, string name, string kind = "Task", string status = "Running", string start = "2026-12-01 10:00", string limit = "2099-01-01", string hotKey = null, string executorName = null)
        {
            site.Sql($@"INSERT INTO T_WF_TASK(F_FLOW_ID, F_NAME, F_STATUS, F_EXECUTOR_ID, F_EXECUTOR_NAME, F_KIND, F_CREATOR_NAME, F_START_TIME, F_LIMIT_TIME, F_HOT_KEY)
                VALUES(1, '{name}', '{status}', '{user}.S', '{executorName ?? "用户" + user}', '{kind}', '创建人', '{start}', '{limit}', {(hotKey == null ? "NULL" : "'" + hotKey + "'")})");
            // MAX(F_ID) reads back the id of the row just inserted, which assumes ids grow and no
            // other insert runs in between.
            return long.Parse(site.Sql("SELECT MAX(F_ID) FROM T_WF_TASK"));
        }

        private JsonElement WidgetJson(string query)
        {
            return JsonDocument.Parse(client.Get(Widget + "?" + query)).RootElement;
        }

        private static string Count(string xml)
        {
            // Returns the Count attribute of CountInfo under the root, or null when the attribute
            // is absent.
            return (string)XDocument.Parse(xml).Root.Element("CountInfo").Attribute("Count");
        }

        [Fact]
        public void WidgetListsTheNewestTasksOfTheType()
        {
            var user = SignIn();
            // Entries with Hk true become links and the Hk false entry is dropped. The doubled
            // quote escapes the apostrophe inside the SQL literal, so the stored text is It's.
            var older = Task(user, "请假申请", limit: "2020-01-01", hotKey: "[{\"Id\":\"advance\",\"Hk\":true},{\"Id\":\"back\",\"Hk\":true,\"Txt\":\"驳回\"},{\"Id\":\"finish\",\"Hk\":false},{\"Id\":\"trans\",\"Hk\":true,\"Txt\":\"It''s\"}]");
            var newer = Task(user, "出差申请", start: "2026-12-05 09:00");
            Task(user, "传阅通知", kind: "Read");
            Task(user, "已办", status: "Finished");

            var data = WidgetJson("t_type=todo&max=1").GetProperty("data");
            Assert.True(data.GetProperty("NeedMore").GetBoolean());
            var rows = data.GetProperty("Data").EnumerateArray().ToList();
            Assert.Equal(new[] { newer.ToString(), older.ToString() }, rows.Select(r => r.GetProperty("TaskID").GetString()));
            Assert.Equal("出差申请", rows[0].GetProperty("Title").GetString());
            Assert.Equal("创建人", rows[0].GetProperty("Creater").GetString());
            Assert.Equal("2026-12-05", rows[0].GetProperty("CreateTime").GetString());
            // A limit in the future shows the in-progress text, and a past limit shows the expired
            // text.
            Assert.Equal("进行中", rows[0].GetProperty("LimitTime").GetString());
            Assert.Equal("过期", rows[1].GetProperty("LimitTime").GetString());
            var hotKey = rows[1].GetProperty("Hotkey").GetString();
            // An entry without Txt falls back to a default label. The apostrophe is JSON-escaped
            // in the onclick argument and HTML-encoded in the title and link text.
            Assert.Contains($"onclick='doPortalHotKey(\"advance\", {older},\"发送\",\"\",\"\",\"true\",\"false\",null)' title='发送' >发送</a>", hotKey);
            Assert.Contains("title='驳回' >驳回</a>", hotKey);
            Assert.DoesNotContain("finish", hotKey);
            Assert.Contains($"onclick='doPortalHotKey(\"trans\", {older},\"It\\u0027s\",\"\",\"\",\"true\",\"false\",null)' title='It&#39;s' >It&#39;s</a>", hotKey);
        }

        [Fact]
        public void WidgetKindsAndTheEmptyRow()
        {
            var user = SignIn();
            var read = Task(user, "传阅通知", kind: "Read", hotKey: "[{\"Id\":\"finish\",\"Hk\":true}]");
            var done = Task(user, "已办", status: "Finished", hotKey: "[{\"Id\":\"advance\",\"Hk\":true}]");

            var both = WidgetJson("t_type=todoandread").GetProperty("data");
            // Only the read task matches this type, so one row comes back and NeedMore is false.
            Assert.False(both.GetProperty("NeedMore").GetBoolean());
            Assert.Contains("\"false\",\"false\",null)' title='完成'", both.GetProperty("Data")[0].GetProperty("Hotkey").GetString());

            var processed = WidgetJson("t_type=processed");
            Assert.Equal(done.ToString(), processed.GetProperty("data").GetProperty("Data")[0].GetProperty("TaskID").GetString());
            // A finished task gets an empty Hotkey even though its stored hot key has an Hk true
            // entry.
            Assert.Equal("", processed.GetProperty("data").GetProperty("Data")[0].GetProperty("Hotkey").GetString());
            Assert.NotEqual(0, processed.GetProperty("scriptFiles").GetArrayLength());

            var none = WidgetJson("t_type=haveread");
            var row = none.GetProperty("data").GetProperty("Data")[0];
            // With no matching tasks a single placeholder row comes back, with an empty TaskID and
            // no script files.
            Assert.Equal("无已阅...", row.GetProperty("Title").GetString());
            Assert.Equal("", row.GetProperty("TaskID").GetString());
            Assert.Equal(0, none.GetProperty("scriptFiles").GetArrayLength());
        }

        [Fact]
        public void WidgetCountByCredentialOrSignedInTestUser()
        {
            var user = site.NewUser("count");
            Task(user, "一");
            Task(user, "二");
            Task(user, "阅", kind: "Read");
            // Two credentials for the same user, one still valid and one past its expiry.
            site.Sql($"INSERT INTO T_ID_TEMP_CREDENTIAL VALUES('valid{user}', {user}, '2099-01-01'), ('old{user}', {user}, '2020-01-01')");

            Assert.Equal($"<?xml version=\"1.0\" encoding=\"utf-8\"?><result><CountInfo Count=\"2\" CollAppModuleSign=\"wf\" /></result>", client.Get($"{WidgetCount}?tasktype=todo&tmpToken=valid{user}&collappname=wf"));
            // %26 decodes to &, and the module sign is echoed back decoded.
            var expired = XDocument.Parse(client.Get($"{WidgetCount}?tasktype=todo&tmpToken=old{user}&collappname=R%26D")).Root.Element("CountInfo");
            Assert.Equal("-1", (string)expired.Attribute("Count"));
            Assert.Equal("R&D", (string)expired.Attribute("CollAppModuleSign"));
            Assert.Equal("不存在该 credential 或者已经过期", (string)expired.Attribute("errorMessage"));

            // test 只数登录用户自己的任务，不认请求里的 userid
            Assert.Equal("-1", Count(client.Get($"{WidgetCount}?tasktype=todoandread&test=1&userid={user}.S")));
            client.Get($"Development/Development.ashx?Function=Login&userCode=count{user}&language=2052");
            Assert.Equal("3", Count(client.Get($"{WidgetCount}?tasktype=todoandread&test=1&userid=1.S")));
        }

        [Fact]
        public void WorkflowCountByCredentialOrSessionUser()
        {
            var user = site.NewUser("wfcount");
            var other = site.NewUser("wfcount");
            Task(user, "一");
            Task(other, "二", status: "Finished");
            site.Sql($"INSERT INTO T_ID_TEMP_CREDENTIAL VALUES('wf{user}', {user}, '2099-01-01')");

            // The credential's user wins over the userid parameter, so the one Running task is
            // counted.
            Assert.Equal("1", Count(client.Get($"Workflow/Workflow_Count.aspx?tasktype=todo&tmpToken=wf{user}&userid={other}.S")));
            // Without a credential or session the count is 0, even though the named user has a
            // finished task.
            Assert.Equal("0", Count(client.Get($"Workflow/Workflow_Count.aspx?tasktype=processed&userid={other}.S")));
            client.Get($"Development/Development.ashx?Function=Login&userCode=wfcount{other}&language=2052");
            // With a session the session user's finished task is counted and the userid parameter
            // is ignored.
            Assert.Equal("1", Count(client.Get($"Workflow/Workflow_Count.aspx?tasktype=processed&userid={user}.S")));
        }

        [Fact]
        public void BridavikChecksStatusAndExecutor()
        {
            var user = SignIn();
            // &nbsp; is replaced by a space because XML has no such entity and XDocument could not
            // parse the page otherwise.
            string error(long task) => XDocument.Parse(client.Get($"BRIDAVIKPlugin/workflow.aspx?taskID={task}").Replace("&nbsp;", " ")).Descendants("div").Single(d => (string)d.Attribute("id") == "errorInfo").Value;

            Assert.Equal("", error(Task(user, "本人")));
            // An executor name equal to the user's department name still counts as the user's own
            // task.
            Assert.Equal("", error(Task(user, "本部门", executorName: $"部门{user}")));
            Assert.Equal("任务状态不是正在处理。", error(Task(user, "已完成", status: "Finished")));
            Assert.Equal("你不是任务的处理人。", error(Task(user, "他人", executorName: "别人")));
            // Both errors are joined with <br>; the raw page is searched here instead of being
            // parsed.
            Assert.Contains("任务状态不是正在处理。<br>你不是任务的处理人。", client.Get($"BRIDAVIKPlugin/workflow.aspx?taskID={Task(user, "都不是", status: "Finished", executorName: "别人")}"));
        }
    }
}
