/*
 * Exercises the development handler's functions and two development pages through one client per
 * class. The functions covered are login, session info, config switching, module choice, user
 * lookup, SQL execution, participator assignment, process start and data assertions. Tests that
 * change files on disk snapshot and restore them: KeepFiles handles Development.xml and the Biz
 * folder, and try/finally handles the test-case files a test writes. Users come fresh from the
 * fixture, and side effects are checked by reading database rows back as tab-separated text.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace VALRELIO.Web.Tests
{
    [Collection("site")]
    public class DevelopmentTests
    {
        private readonly SiteFixture site;
        private readonly Client client;
        private readonly string devDir;
        private readonly string bizDir;

        public DevelopmentTests(SiteFixture site)
        {
            this.site = site;
            client = new Client(site);
            devDir = Path.Combine(site.Root, "src/Workflow/Workflow.Web/Development");
            bizDir = Path.Combine(site.Root, "src/Workflow/Biz");
        }

        /// <summary>
        /// Every handler function is reached as a GET query on the same endpoint, sharing this
        /// instance's session cookies.
        /// </summary>
        private string Call(string query)
        {
            return client.Get("Development/Development.ashx?" + query);
        }

        // 保留 Development.xml 与 Biz/ 原样
        private void KeepFiles(Action action)
        {
            var xml = File.ReadAllBytes(Path.Combine(devDir, "Development.xml"));
            // The snapshot is keyed by full path, so files present after the action but absent
            // here can be recognised and deleted.
            var biz = Directory.GetFiles(bizDir).ToDictionary(f => f, File.ReadAllBytes);
            try
            {
                action();
            }
            finally
            {
                File.WriteAllBytes(Path.Combine(devDir, "Development.xml"), xml);
                // Deletes files the action created, such as copied configs, before the saved files
                // are written back; files the action deleted are recreated by the next line.
                foreach (var f in Directory.GetFiles(bizDir).Where(f => !biz.ContainsKey(f))) File.Delete(f);
                foreach (var f in biz) File.WriteAllBytes(f.Key, f.Value);
            }
        }

        [Fact]
        public void RuntimeIsReady()
        {
            Assert.Equal("true", Call("Function=RuntimeReady"));
        }

        [Fact]
        public void LoginShowsUserInfoAndLogoutSignsOut()
        {
            var id = site.NewUser("login");
            // A successful login answers with an empty body.
            Assert.Equal("", Call($"Function=Login&userCode=login{id}&language=2052"));
            // The label language follows the language passed on each call, not the one given at
            // login. The full-width space and the department name built by NewUser are part of the
            // expected text.
            Assert.Equal($"　User Info: 用户{id} (总部-部门{id})", Call("Function=GetLoginUserInfo&language=9"));
            Assert.Equal($"　登錄用戶: 用户{id} (总部-部门{id})", Call("Function=GetLoginUserInfo&language=1028"));
            Assert.Equal($"　登录用户: 用户{id} (总部-部门{id})", Call("Function=GetLoginUserInfo&language=2052"));

            Call("Function=Logout");
            // After logout the info call is expected to fail; GetStringAsync turns a non-success
            // status into an exception.
            Assert.ThrowsAny<Exception>(() => Call("Function=GetLoginUserInfo&language=9"));
        }

        [Fact]
        public void IndexShowsTheSessionLanguage()
        {
            // Here the language given at login decides what Index.aspx renders, unlike
            // GetLoginUserInfo, which takes it per call.
            Call("Function=Login&userCode=admin&language=9");
            var page = client.Get("Development/Index.aspx");
            Assert.Contains("<title>Braletor T6.0 developer platform frame</title>", page);
            Assert.Contains("Sign out", page);
            Assert.Contains("Standard Module", page);
            Assert.Contains("Custom Module", page);
            Assert.Contains("　User Info: 管理员 (总部)", page);

            // Logging in again on the same client switches the session language without a logout.
            Call("Function=Login&userCode=admin&language=1028");
            Assert.Contains("華建 T6.0 平臺應用開發框架", client.Get("Development/Index.aspx"));
        }

        [Fact]
        public void LoginWithDevConfigRecordsItAndCopiesANewOne()
        {
            KeepFiles(() =>
            {
                Assert.Equal("", Call("Function=Login&userCode=admin&language=9&devConfig=local"));
                var doc = XDocument.Load(Path.Combine(devDir, "Development.xml"));
                // Single requires exactly one language element marked selected and fails on zero
                // or several.
                Assert.Equal("9", doc.Descendants("language").Single(l => (string)l.Attribute("selected") == "1").Attribute("value").Value);
                var user = doc.Descendants("devConfig").Single(d => (string)d.Attribute("value") == "local").Element("user");
                Assert.Equal("admin", (string)user.Attribute("value"));
                Assert.Equal("1", (string)user.Attribute("selected"));

                File.WriteAllText(Path.Combine(bizDir, "biz.testcopy.config"), "<application xmlns=\"urn:valrelio:application\" />");
                // A second devConfig name whose biz.<name>.config exists is copied over
                // biz.config, and the answer asks for IISRESET.
                Assert.Equal("IISRESET", Call("Function=Login&userCode=admin&language=9&devConfig=testcopy"));
                Assert.Equal("<application xmlns=\"urn:valrelio:application\" />", File.ReadAllText(Path.Combine(bizDir, "biz.config")));
            });
        }

        [Fact]
        public void ChangeDevConfigComparesTheDefaultDataSource()
        {
            KeepFiles(() =>
            {
                var local = File.ReadAllText(Path.Combine(bizDir, "biz.local.config"));
                // Errors come back as kind|path; a missing file reports the exact path that was
                // looked for.
                Assert.Equal($"FileNotFound|{bizDir}/biz.nothere.config", Call("Function=ChangeDevConfig&devConfig=nothere"));
                // The test expects an empty answer for local, because its default data source
                // compares equal and nothing needs to change.
                Assert.Equal("", Call("Function=ChangeDevConfig&devConfig=local"));

                // Changing only the host in the connection data is enough for the comparison to
                // differ and trigger the copy.
                File.WriteAllText(Path.Combine(bizDir, "biz.other.config"), local.Replace("127.0.0.1", "localhost"));
                Assert.Equal("IISRESET", Call("Function=ChangeDevConfig&devConfig=other"));
                Assert.Contains("localhost", File.ReadAllText(Path.Combine(bizDir, "biz.config")));

                File.WriteAllText(Path.Combine(bizDir, "biz.empty.config"), "<application xmlns=\"urn:valrelio:application\"><ds><dataSources /></ds></application>");
                // A config without any data sources reports ConfigNotFound and names the chosen
                // file.
                Assert.Equal($"ConfigNotFound|{bizDir}/biz.empty.config", Call("Function=ChangeDevConfig&devConfig=empty"));

                File.WriteAllText(Path.Combine(bizDir, "biz.config"), "<application xmlns=\"urn:valrelio:application\" />");
                // When biz.config itself lacks the data source, the plural error names biz.config
                // instead of the chosen file. KeepFiles restores biz.config afterwards.
                Assert.Equal($"ConfigsNotFound|{bizDir}/biz.config", Call("Function=ChangeDevConfig&devConfig=local"));
            });
        }

        [Fact]
        public void ChangeModuleSavesItOnTheSelectedDevConfig()
        {
            KeepFiles(() =>
            {
                Call("Function=ChangeModule&moduleCode=WF01");
                var doc = XDocument.Load(Path.Combine(devDir, "Development.xml"));
                // The module code is stored as an attribute of the devConfig element marked
                // selected; Single needs exactly one such element.
                Assert.Equal("WF01", (string)doc.Descendants("devConfig").Single(d => (string)d.Attribute("selected") == "1").Attribute("moduleCode"));
            });
        }

        [Fact]
        public void UserNameAndLinkId()
        {
            var dept = site.NewUser("dept");
            // A relation type of 3 produces a post link instead of a department link, as the .P
            // segment in the expected id shows.
            var post = site.NewUser("post", 3);
            Assert.Equal($"用户{dept}", (string)XDocument.Parse(Call($"Function=GetUserName&userCode=dept{dept}")).Root.Attribute("userName"));
            // The link id runs from the root through the department to the user, and each segment
            // carries a type suffix.
            Assert.Equal($"1.D/{dept}.D/{dept}.S", (string)XDocument.Parse(Call($"Function=GetUserLinkID&userCode=dept{dept}")).Root.Attribute("userFullLinkID"));
            // The user was created with the prefix "post" but is looked up as "POST", so the code
            // lookup is expected to ignore case.
            Assert.Equal($"1.D/{post}.P/{post}.S", (string)XDocument.Parse(Call($"Function=GetUserLinkID&userCode=POST{post}")).Root.Attribute("userFullLinkID"));
        }

        [Fact]
        public void ExecSqlRunsOnTheNamedDataSourceKeepingLiterals()
        {
            // A random key makes the inserted row belong to this test alone: "id:" followed by 20
            // hex characters.
            var id = "id:" + Guid.NewGuid().ToString("N").Substring(0, 20);
            // The statement is posted as a form field so its quoted literals arrive unchanged.
            void exec() => client.Post("Development/Development.ashx", ("Function", "ExecSQL"), ("conName", "valrelio_org"), ("sql", $"INSERT INTO T_VR_MPC(F_ID, F_STATE) VALUES('{id}', 'Done')"));
            exec();
            // Without a login the insert has no effect; Sql returns an empty string when no row
            // matches.
            Assert.Equal("", site.Sql($"SELECT F_STATE FROM T_VR_MPC WHERE F_ID='{id}'"));

            Call("Function=Login&userCode=admin&language=2052");
            exec();
            Assert.Equal("Done", site.Sql($"SELECT F_STATE FROM T_VR_MPC WHERE F_ID='{id}'"));
        }

        [Fact]
        public void WorkflowParticipatorsAreDistinctActiveUsers()
        {
            site.NewUser("active");
            site.NewUser("active");
            // A user with state 1 is inactive and must not be picked as a destination.
            site.NewUser("left", 1, 1);
            var file = Path.Combine(devDir, "participator_test.xml");
            File.WriteAllText(file, "<testCase><userInfo userCode=\"a\" /><userInfo userCode=\"b\" fix=\"1\" /><userInfo userCode=\"c\" dept=\"1\" /><userInfo userCode=\"d\" /></testCase>");
            try
            {
                // Each userInfo maps to a participator; the one marked dept="1" is left out of the
                // result.
                var result = XDocument.Parse(Call("Function=GetWorkflowParticipator&testCaseFileName=participator_test.xml")).Root.Elements("participator").ToList();
                Assert.Equal(new[] { "a", "b", "d" }, result.Select(p => (string)p.Attribute("origUserCode")));
                // fix="1" keeps the original user code as the destination.
                Assert.Equal("b", (string)result[1].Attribute("destUserCode"));
                var active = site.Sql("SELECT F_CODE FROM T_ORG_USER WHERE F_STATE=0").Split('\n');
                Assert.Contains((string)result[0].Attribute("destUserCode"), active);
                Assert.Contains((string)result[2].Attribute("destUserCode"), active);
                // The two mapped destinations must differ, so no active user is handed out twice.
                Assert.NotEqual((string)result[0].Attribute("destUserCode"), (string)result[2].Attribute("destUserCode"));

                // 参与人多于在用用户
                var count = int.Parse(site.Sql("SELECT COUNT(1) FROM T_ORG_USER WHERE F_STATE=0"));
                // Writes one more participator than there are active users, to reach the shortage
                // message.
                File.WriteAllText(file, "<testCase>" + string.Concat(Enumerable.Range(0, count + 1).Select(i => $"<userInfo userCode=\"u{i}\" />")) + "</testCase>");
                Assert.Contains($"在用用户只有 {count} 个，不够分给测试用例的参与人。", client.Post("Development/Development.ashx", ("Function", "GetWorkflowParticipator"), ("testCaseFileName", "participator_test.xml")));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void StartProcessDeploysAndStartsAFlow()
        {
            // Eight hex characters make the process code and the data id unique to this run.
            var k = Guid.NewGuid().ToString("N").Substring(0, 8);
            Call("Function=Login&userCode=admin&language=2052");
            // Marks every New row as Used so the table has no New business data and the error case
            // is reachable. This update touches all rows, not just this test's rows.
            site.Sql("UPDATE T_VR_MPC SET F_STATE='Used' WHERE F_STATE='New'");
            Assert.Contains("T_VR_MPC 中没有状态为 New 的业务数据。", client.Post("Development/Development.ashx", ("Function", "StartProcess"), ("process", "P0"), ("version", "1")));

            // A fresh New data row, process and version 2 for the start call to use.
            site.Sql($@"INSERT INTO T_VR_MPC(F_ID, F_STATE) VALUES('{k}', 'New');
                INSERT INTO T_WF_PROCESS(F_ID, F_PROCESS_CODE, F_STATUS) VALUES('{k}', 'P{k}', 'New');
                INSERT INTO T_WF_PROCESS_VERSION VALUES('P{k}', 2, 'New');");

            // The name is passed percent-encoded, and the task row is expected to hold it decoded.
            var result = XDocument.Parse(Call($"Function=StartProcess&process=P{k}&version=2&name=%E6%8A%A5%E9%94%80")).Root;
            // The chosen data row is still in state New after the start, as the lookup among New
            // rows shows.
            Assert.Contains((string)result.Attribute("dataID"), site.Sql("SELECT F_ID FROM T_VR_MPC WHERE F_STATE='New'").Split('\n'));
            Assert.Equal("Deployed\tDeployed", site.Sql($"SELECT P.F_STATUS, V.F_STATUS FROM T_WF_PROCESS P, T_WF_PROCESS_VERSION V WHERE P.F_ID='{k}' AND V.F_PROCESS_CODE='P{k}'"));
            // The first task runs for the logged-in admin, whose executor id is 1.S.
            Assert.Equal($"P{k}\t2\t报销\t{(string)result.Attribute("dataID")}\tRunning\t1.S\t管理员",
                site.Sql($"SELECT F_PROCESS_CODE, F_PROCESS_VER, F_NAME, F_BUSINESS_ID, F_STATUS, F_EXECUTOR_ID, F_EXECUTOR_NAME FROM T_WF_TASK WHERE F_FLOW_ID={(string)result.Attribute("flowID")}"));
        }

        [Fact]
        public void AssertDataChecksChangedRows()
        {
            // Takes the next free flow id so the inserted task is the only one in its flow; on an
            // empty table COALESCE gives 0, so the id is 1.
            var flow = int.Parse(site.Sql("SELECT COALESCE(MAX(F_FLOW_ID), 0) + 1 FROM T_WF_TASK"));
            site.Sql($"INSERT INTO T_WF_TASK(F_FLOW_ID, F_NAME, F_STATUS, F_EXECUTOR_ID) VALUES({flow}, '审批', 'Running', '1.S')");
            var file = Path.Combine(devDir, "TestCase", "assert_test.xml");
            var dataFile = Path.Combine(devDir, "AssertData", $"DataFile_T_WF_TASK_{flow}.xml");
            var assertFile = Path.Combine(devDir, "AssertData", $"AssertData_{flow}.xml");
            // $flowID$ is replaced from the flowID parameter. createAsserData chooses between
            // checking and writing expected values. The three test items cover the initial state,
            // the changed state, and a check that fails on purpose.
            string testCase(string create) => $@"<testCase>
  <assertTables fileNameExt=""$flowID$"" defaultTable=""T_WF_TASK"" dbName=""valrelio_workflow"" createAsserData=""{create}"">
    <assertTable table=""T_WF_TASK"" key=""F_ID"" sql=""SELECT F_ID, F_NAME, F_STATUS, F_EXECUTOR_ID AS F_U_ID, '1/1.S' AS F_U_FID, 'x' AS F_U_FNAME, 'x' AS F_U_DPTNAME, 'x' AS F_U_NAME FROM T_WF_TASK WHERE F_FLOW_ID=$flowID$"" />
    <assertKeyValueList table=""T_WF_TASK"" key=""F_ID""><item value=""T1"" /></assertKeyValueList>
  </assertTables>
  <testItem><asserts><assert value=""$ID>T1$""><notNull field=""F_ID"" /><equal field=""F_NAME"" value=""审批"" /><equal field=""F_STATUS"" value=""Running"" /><userCheck field=""F_U_*"" value=""admin"" /></assert></asserts></testItem>
  <testItem><asserts><assert value=""$ID>T1$""><equal field=""F_STATUS"" value=""Finished"" /><null field=""F_NAME"" /></assert></asserts></testItem>
  <testItem><asserts><assert value=""$ID>T1$""><equal field=""F_STATUS"" value=""Finished"" /></assert></asserts></testItem>
</testCase>";
            // The index selects a testItem by zero-based position.
            XElement assert(int index) => XDocument.Parse(Call($"Function=AssertData&xmlFileName=assert_test.xml&index={index}&flowID={flow}")).Root;
            try
            {
                File.WriteAllText(file, testCase("0"));
                Assert.Equal("1", (string)assert(0).Attribute("assertSuccess"));
                // The first assertion saves a snapshot of the rows to the data file. Later items
                // compare against it to decide whether a record changed.
                Assert.True(File.Exists(dataFile));

                site.Sql($"UPDATE T_WF_TASK SET F_STATUS='Finished', F_NAME=NULL WHERE F_FLOW_ID={flow}");
                Assert.Equal("1", (string)assert(1).Attribute("assertSuccess"));

                site.Sql($"UPDATE T_WF_TASK SET F_STATUS='Aborted' WHERE F_FLOW_ID={flow}");
                // Aborted against the expected Finished fails, with a message naming the field and
                // both values.
                var failed = assert(2);
                Assert.Equal("0", (string)failed.Attribute("assertSuccess"));
                Assert.Contains("的字段 F_STATUS 的内容应该为 \"Finished\"，但结果却是 \"Aborted\"。", (string)failed.Attribute("assertResult"));
                // Running the same item again with no data change fails again, this time because
                // the record did not change since the last snapshot.
                var unchanged = assert(2);
                Assert.Equal("0", (string)unchanged.Attribute("assertSuccess"));
                Assert.EndsWith($"记录 $ID>T1$({site.Sql($"SELECT F_ID FROM T_WF_TASK WHERE F_FLOW_ID={flow}")}) 没有变化。", (string)unchanged.Attribute("assertResult"));

                // With createAsserData="1" the run passes and writes an AssertData file whose
                // equal values are the current row values, here Running.
                File.WriteAllText(file, testCase("1"));
                site.Sql($"UPDATE T_WF_TASK SET F_STATUS='Running' WHERE F_FLOW_ID={flow}");
                Assert.Equal("1", (string)assert(0).Attribute("assertSuccess"));
                var written = XDocument.Load(assertFile).Descendants("assert").Single();
                Assert.Equal("Running", (string)written.Elements("equal").Single(e => (string)e.Attribute("field") == "F_STATUS").Attribute("value"));

                // A missing test-case file is reported as a failed assertion inside the result,
                // not as an HTTP error.
                var missing = XDocument.Parse(Call($"Function=AssertData&xmlFileName=none.xml&index=0&flowID={flow}")).Root;
                Assert.Equal("0", (string)missing.Attribute("assertSuccess"));
                Assert.Equal($"文件 {devDir}/TestCase/none.xml 不存在。", (string)missing.Attribute("assertResult"));
            }
            finally
            {
                // File.Delete does nothing for files that were never created, so cleanup works
                // whichever step failed.
                File.Delete(file);
                File.Delete(dataFile);
                File.Delete(assertFile);
            }
        }

        [Fact]
        public void TestPageShowsTheRootAndConsoleOpens()
        {
            // The test page is expected to show the site's base URL as its root path.
            Assert.Contains($"<div id=\"rootPath\">{site.BaseUrl}</div>", client.Get("Development/Development_Test.aspx"));
            Assert.Contains("<form method=\"post\" action=\"Development.aspx\" id=\"form1\">", client.Get("Development/Development.aspx"));
        }
    }
}
