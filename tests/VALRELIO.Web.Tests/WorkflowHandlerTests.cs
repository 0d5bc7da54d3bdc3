/*
 * Integration tests that post to the development workflow handler as a freshly logged-in user and
 * compare its raw text replies. The constructor creates the user and logs in, so every later
 * request made through the shared client carries that session. Call turns positional strings into
 * the Paramas JSON array, and Task inserts T_WF_TASK rows assigned to the user so the message
 * queries have data. Function is a controller prefix plus a method name, and each reply is either
 * an echo of the received call or data read back from the database.
 */
using System.Text.Json;
using Xunit;

namespace VALRELIO.Web.Tests
{
    /// <summary>
    /// Sharing the "site" collection stops xUnit from running these tests in parallel with other
    /// classes in that collection.
    /// </summary>
    [Collection("site")]
    public class WorkflowHandlerTests
    {
        /// <summary>
        /// Each prefix ends in an underscore and gets a method name appended, e.g. Tasks + "Start".
        /// Tasks and Processes share the class name, and only the leading segment of the echoed
        /// reply tells them apart.
        /// </summary>
        private const string Tasks = "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_";
        private const string Messages = "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_";
        private const string Processes = "VALRELIO.Workflow.Processes.Controllers.RuntimeUIController_";
        private readonly SiteFixture site;
        private readonly Client client;
        private readonly long user;

        public WorkflowHandlerTests(SiteFixture site)
        {
            this.site = site;
            client = new Client(site);
            user = site.NewUser("wfh");
            // Language 2052 is the Windows LCID for Chinese (PRC), which is why the config test
            // expects the zh_CN column.
            client.Get($"Development/Development.ashx?Function=Login&userCode=wfh{user}&language=2052");
        }

        // 以控制台客户端的方式调用：参数为 Paramas 中各项的 Value
        private string Call(string function, params string[] values)
        {
            // Every value gets the same Parama name "p", so only order carries meaning: Call(f,
            // "u", "o") sends [{"Parama":"p","Value":"u"},{"Parama":"p","Value":"o"}], and no
            // values send "[]".
            var paramas = JsonSerializer.Serialize(System.Array.ConvertAll(values, v => new { Parama = "p", Value = v }));
            // ClassInfo and MethodInfo are fixed placeholders, and the handler needs them present,
            // as the bad-request test shows.
            return client.Post("Development/WorkflowHandler.ashx", ("Function", function), ("ClassInfo", "{\"Classname\":\"RuntimeUIController\"}"), ("MethodInfo", "{\"Methodname\":\"m\"}"), ("Paramas", paramas));
        }

        private long Task(string status = "Running", string kind = "Task")
        {
            // The executor id is the user id plus ".S", matching the OrgFilter line of
            // GetUserInfo. The hot-key JSON holds two operations, so GetOperCode counts 2 and a
            // running task lists advance and back.
            site.Sql($@"INSERT INTO T_WF_TASK(F_FLOW_ID, F_NAME, F_STATUS, F_KIND, F_EXECUTOR_ID, F_HOT_KEY, F_CONTENT, F_URL, F_ANNOTATE_TEMPLATE)
                VALUES(1, '请假', '{status}', '{kind}', '{user}.S', '[{{""Id"":""advance"",""Hk"":true}},{{""Id"":""back"",""Hk"":false}}]', '<form />', '/Task/Open.aspx?id=1', '同意模板')");
            // The new id is read back as the largest F_ID, which relies on ids increasing with
            // each insert.
            return long.Parse(site.Sql("SELECT MAX(F_ID) FROM T_WF_TASK"));
        }

        [Fact]
        public void TaskOperationsAnswerWhatTheEngineReceived()
        {
            const string control = "{\"TaskId\":5}";
            Assert.Equal("Tasks.RuntimeUIController.Start({\"TaskId\":5})", Call(Tasks + "Start", control));
            foreach (var op in new[] { "Advance", "Back", "Trans", "Abort" })
            {
                // State-changing operations take three strings plus the control JSON, the query
                // variants take only the three strings, and the rest take one.
                Assert.Equal($"Tasks.RuntimeUIController.{op}(u, o, op, {{\"TaskId\":5}})", Call(Tasks + op, "u", "o", "op", control));
            }
            foreach (var op in new[] { "AdvanceQuery", "BackQuery", "AbortQuery" })
            {
                Assert.Equal($"Tasks.RuntimeUIController.{op}(u, o, op)", Call(Tasks + op, "u", "o", "op"));
            }
            foreach (var op in new[] { "Open", "TransQuery", "Recover", "Finish" })
            {
                Assert.Equal($"Tasks.RuntimeUIController.{op}(u)", Call(Tasks + op, "u"));
            }
        }

        [Fact]
        public void TaskMessagesReadTheTaskRow()
        {
            var running = Task();
            var finished = Task("Finished");
            Assert.Equal($"OrgFilter:{user}.S;\nUserData:用户{user}", Call(Messages + "GetUserInfo").Replace("\r\n", "\n"));
            Assert.Equal("{\"Status\":\"Running\",\"Operations\":[\"advance\",\"back\"]}", Call(Messages + "GetTaskCanProcess", running.ToString()));
            // A finished task still reports its status but offers no operations.
            Assert.Equal("{\"Status\":\"Finished\",\"Operations\":[]}", Call(Messages + "GetTaskCanProcess", finished.ToString()));
            Assert.Equal("\"<form />\"", Call(Messages + "GetTaskContent", running.ToString()));
            Assert.Equal("{\"URL\":\"/Task/Open.aspx?id=1\"}", Call(Messages + "GetTaskURL", running.ToString()));
            Assert.Equal("{\"Name\":\"同意模板\"}", Call(Messages + "GetAnnotateTemplate", running.ToString()));
            Assert.Equal("查询个数为：2", Call(Messages + "GetOperCode", running.ToString()));

            Assert.Equal("执行成功", Call(Messages + "SetAnnotate", running.ToString(), "意见", "同意"));
            Assert.Equal("{\"Title\":\"意见\",\"Content\":\"同意\"}", Call(Messages + "GetAnnotate", running.ToString()));
        }

        [Fact]
        public void TaskListPagesTheUsersTasks()
        {
            var first = Task();
            var second = Task();
            Task("Running", "Read");
            Task("Finished");

            // Start 1 with Limit 1 returns the first inserted row, while Total still counts both
            // matches.
            var page = JsonDocument.Parse(Call(Messages + "GetTaskList", "{\"TaskType\":\"todo\",\"Start\":1,\"Limit\":1}")).RootElement;
            Assert.Equal(2, page.GetProperty("Total").GetInt32());
            Assert.Equal(1, page.GetProperty("Data").GetArrayLength());
            Assert.Equal(first, page.GetProperty("Data")[0].GetProperty("F_ID").GetInt64());
            Assert.Equal("查询个数为：3", Call(Messages + "GetTaskListCount", "{\"TaskType\":\"todoandread\",\"Start\":0,\"Limit\":10}"));
        }

        [Fact]
        public void TaskCenterConfigNodeInTheSessionLanguage()
        {
            var name = "控制台" + user;
            site.Sql($"INSERT INTO T_WF_TASK_CENTER_CONFIG(F_ID, F_NAME, F_CONFIG_DATA_zh_CN, F_CONFIG_DATA_en_US) VALUES('{name}', '{name}', '<config><todo cols=\"3\" /></config>', '<config><todo cols=\"4\" /></config>')");
            Assert.Equal("<todo cols=\"3\" />", Call(Messages + "GetTaskConterConfig", "todo", name));
            // A node missing from the config yields an empty string, not an error.
            Assert.Equal("", Call(Messages + "GetTaskConterConfig", "done", name));
        }

        [Fact]
        public void ProcessOperations()
        {
            // StartQuery and Abort answer fixed text, while Start echoes its four arguments.
            Assert.Equal("执行结束", Call(Processes + "StartQuery", "u", "1", "b1"));
            Assert.Equal("Processes.RuntimeUIController.Start(u, 1, b1, {\"Form\":\"F\"})", Call(Processes + "Start", "u", "1", "b1", "{\"Form\":\"F\"}"));
            Assert.Equal("执行结束", Call(Processes + "Abort", "u", "{\"Form\":\"F\"}"));
        }

        [Fact]
        public void BadRequestsAnswerTheException()
        {
            // With only Function posted, the exception's type name starts the reply, and the
            // truncated ClassInfo "{" below fails in Newtonsoft.Json.
            Assert.StartsWith("System.ArgumentNullException", client.Post("Development/WorkflowHandler.ashx", ("Function", Tasks + "Open")));
            Assert.StartsWith("Newtonsoft.Json.JsonSerializationException: Unexpected end when reading JSON.", client.Post("Development/WorkflowHandler.ashx", ("Function", Tasks + "Open"), ("ClassInfo", "{"), ("MethodInfo", "{}"), ("Paramas", "[]")));
        }
    }
}
