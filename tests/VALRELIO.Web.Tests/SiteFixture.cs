/*
 * Starts the site once for the "site" test collection, waits until it answers, and stops it when
 * the collection is disposed. It also gives tests SQL access to the same database and a way to
 * create users. Client wraps one HttpClient with a cookie container, so each instance acts as one
 * browser session. PostBack chains a GET and a POST to replay the page's view state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace VALRELIO.Web.Tests
{
    // 以 ./run.sh reset 在自己的端口上启动站点，测试结束时停止
    public class SiteFixture : IDisposable
    {
        public const int Port = 18080;
        public readonly string Root;
        public readonly string BaseUrl = "http://127.0.0.1:" + Port + "/";
        private readonly Process run;
        /// <summary>
        /// One static counter shared by every fixture instance; the first id handed out is 1001.
        /// </summary>
        private static int nextId = 1000;

        public SiteFixture()
        {
            Root = AppContext.BaseDirectory;
            // Walks up from the build output to the folder holding the project file. TrimEnd makes
            // GetDirectoryName drop the last folder, not just a trailing slash.
            while (!File.Exists(Path.Combine(Root, "VALRELIO.Web.csproj")))
            {
                Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            }
            var psi = new ProcessStartInfo("bash", "run.sh reset") { WorkingDirectory = Root, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.Environment["PORT"] = Port.ToString();
            run = Process.Start(psi);
            // The output is read and discarded so the child's pipes never fill up and block it.
            run.OutputDataReceived += (s, e) => { };
            run.ErrorDataReceived += (s, e) => { };
            run.BeginOutputReadLine();
            run.BeginErrorReadLine();

            var client = new Client(this);
            // Polls once a second, up to 300 times. A tree in the answer means the site is ready,
            // errors during startup are ignored, and a script that has exited ends the wait early.
            for (var i = 0; i < 300; i++)
            {
                try
                {
                    if (client.Get("Ajax.ashx?Function=GetTaskCenterConfigNode&nodeID=-1").Contains("<tree>")) return;
                }
                catch (Exception) { }
                if (run.HasExited) throw new Exception("run.sh exited: " + run.ExitCode);
                Thread.Sleep(1000);
            }
            throw new Exception("the site did not start");
        }

        // 以 root 身份在测试库中执行 SQL，返回结果行（制表符分隔）
        public string Sql(string sql)
        {
            // -N omits column headers, so the output holds only data rows, with tabs between
            // columns and newlines between rows.
            var psi = new ProcessStartInfo("mysql", "-N --default-character-set=utf8mb4 valrelio") { RedirectStandardInput = true, RedirectStandardOutput = true };
            using var p = Process.Start(psi);
            p.StandardInput.Write(sql);
            p.StandardInput.Close();
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // Only trailing newlines are trimmed, so a query with no rows returns an empty string.
            return output.TrimEnd('\n');
        }

        // 一个部门（上级为总部）与其中的用户（代码为前缀加 ID），返回用户 ID
        public long NewUser(string prefix, int relType = 1, int state = 0)
        {
            // Interlocked gives each caller a distinct id. The same id is used for the department,
            // the user and the relation: 1001 yields department D1001 and user code prefix1001.
            var id = Interlocked.Increment(ref nextId);
            Sql($@"INSERT INTO T_ORG_DEPT VALUES({id}, 'D{id}', '部门{id}', '1/{id}', '总部/部门{id}');
                INSERT INTO T_ORG_USER VALUES({id}, '{prefix}{id}', '用户{id}', {id}, {state});
                INSERT INTO T_ORG_USER_REL VALUES({id}, {id}, {relType}, 1);");
            return id;
        }

        public void Dispose()
        {
            // Sends SIGTERM first so run.sh can stop the site itself; after 20 seconds the whole
            // process tree is killed.
            Process.Start("kill", "-TERM " + run.Id).WaitForExit();
            if (!run.WaitForExit(20000)) run.Kill(true);
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    // 一个浏览器：保留会话 Cookie
    public class Client
    {
        private readonly HttpClient http;

        public Client(SiteFixture site, string language = "zh-CN", string referrer = null)
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(site.BaseUrl), Timeout = TimeSpan.FromSeconds(120) };
            http.DefaultRequestHeaders.Add("Accept-Language", language);
            // The referrer defaults to the site's own URL; passing a different one makes requests
            // look as if they came from a foreign page.
            http.DefaultRequestHeaders.Referrer = new Uri(referrer ?? site.BaseUrl);
        }

        public string Get(string path)
        {
            // GetStringAsync throws on a non-success status. The leading BOM is removed so exact
            // comparisons work.
            return http.GetStringAsync(path).Result.TrimStart('\uFEFF');
        }

        public string Post(string path, params (string, string)[] form)
        {
            var content = new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
            var response = http.PostAsync(path, content).Result;
            // Unlike Get, this returns the body whatever the status code.
            return response.Content.ReadAsStringAsync().Result.TrimStart('\uFEFF');
        }

        // 打开页面，再带着它的 __VIEWSTATE 与 __EVENTVALIDATION 回发
        public string PostBack(string path, params (string, string)[] form)
        {
            var page = Get(path);
            // Reads a hidden field's value by id; an empty string is returned when the field is
            // absent.
            string field(string name) => Regex.Match(page, $"id=\"{name}\" value=\"([^\"]*)\"").Groups[1].Value;
            return Post(path, form.Append(("__VIEWSTATE", field("__VIEWSTATE"))).Append(("__EVENTVALIDATION", field("__EVENTVALIDATION"))).ToArray());
        }

        public XElement Xml(string path, params (string, string)[] form)
        {
            return XDocument.Parse(Post(path, form)).Root;
        }
    }
}
