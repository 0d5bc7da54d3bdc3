/*
 * Drives the workflow demo page over HTTP against the shared running site, then checks the effects
 * in the database and the log file. Each test gets the site fixture and its own cookie-keeping
 * client. The message test signs in through the development handler before sending. The
 * configuration test rewrites the site's config file around each request and puts it back
 * afterwards. The translator test posts the page back with its form state.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace VALRELIO.Web.Tests
{
    [Collection("site")]
    public class DemoTests
    {
        private const string Demo = "Service/Workflow_Demo.aspx";
        private readonly SiteFixture site;
        /// <summary>
        /// One session per test class instance, so login cookies set by earlier calls in a test
        /// carry over to later calls.
        /// </summary>
        private readonly Client client;

        public DemoTests(SiteFixture site)
        {
            this.site = site;
            client = new Client(site);
        }

        [Fact]
        public void SendMessageStoresItForTheReceiver()
        {
            var sender = site.NewUser("sender");
            var receiver = site.NewUser("receiver");
            // The login comes before the send so the demo page has a session user; the sender id
            // read back below must be this user.
            client.Get($"Development/Development.ashx?Function=Login&userCode=sender{sender}&language=2052");

            Assert.Equal("SendMessageResult: 1 message(s) sent", client.Get($"{Demo}?SendMessage=1&UserID={receiver}&Message=%E5%BC%80%E4%BC%9A"));
            // The answer is one tab-separated row; the expected content is the decoded form of the
            // percent-encoded message sent above.
            Assert.Equal($"888\t{sender}\t开会\tWorkFlow", site.Sql($"SELECT F_PLAT_ID, F_SENDER_ID, F_CONTENT, F_APP_NAME FROM T_IM_MESSAGE WHERE F_RECEIVER_ID={receiver}"));

            // 别的网站的页面让已登录用户的浏览器打开这个地址：不发送
            var forged = new Client(site, referrer: "http://other.example/page.html");
            forged.Get($"Development/Development.ashx?Function=Login&userCode=sender{sender}&language=2052");
            Assert.DoesNotContain("SendMessageResult", forged.Get($"{Demo}?SendMessage=1&UserID={receiver}&Message=x"));
            // The count stays at one, so the request with the foreign referrer added no row even
            // though its session was signed in.
            Assert.Equal("1", site.Sql($"SELECT COUNT(1) FROM T_IM_MESSAGE WHERE F_RECEIVER_ID={receiver}"));
        }

        [Fact]
        public void SendMessageWithoutConfigurationIsLogged()
        {
            var config = Path.Combine(site.Root, "valrelio.config");
            var log = Path.Combine(site.Root, "src/Workflow/Workflow.Web/App_Data/valrelio.log");
            var original = File.ReadAllText(config);
            // Writes the given config text, or deletes the file when the text is null, then sends
            // and requires the exact answer to appear in the log.
            string send(string text)
            {
                if (text == null) File.Delete(config); else File.WriteAllText(config, text);
                var answer = client.Get($"{Demo}?SendMessage=1&UserID=1&Message=x");
                Assert.Contains(answer, File.ReadAllText(log));
                return answer;
            }
            try
            {
                Assert.Equal($"Not found /ns:application/ns:system/ns:appSettings/ns:appSetting[@name='PlatID'] in file {config}", send(original.Replace("name=\"PlatID\"", "name=\"Other\"")));
                Assert.Equal($"Not found /ns:application/ns:ds/ns:dataSources/ns:dataSource[@name='default'] in file {config}", send(original.Replace("name=\"default\"", "name=\"other\"")));
                Assert.Equal($"{config} Not Exists.", send(null));
            }
            finally
            {
                // Restores the original config even when an assertion fails, so later tests in the
                // collection see an intact file.
                File.WriteAllText(config, original);
            }
        }

        [Fact]
        public void TranslatorShowsTheTranslation()
        {
            string translate(string word)
            {
                var answer = client.PostBack(Demo, ("TextBox1", "wordKey"), ("TextBox2", word), ("Button1", "Translate"));
                // A missing label gives an empty string, because a failed match yields an empty
                // group value.
                return Regex.Match(answer, "<span id=\"Label1\">([^<]*)</span>").Groups[1].Value;
            }
            Assert.StartsWith("你好；", translate("hello"));
            Assert.Equal("China", translate("中国"));
            // An unknown word is expected to show the error text in the label rather than fail the
            // request.
            Assert.Equal("翻译出错", translate("qwertyzx"));
        }
    }
}
