/*
 * Opens each listed page with one session and requires the standard server form whose action is
 * the page's own file name. A second test posts one page back with its state fields. The loop
 * stops at the first page that fails.
 */
using Xunit;

namespace VALRELIO.Web.Tests
{
    [Collection("site")]
    public class PagesTests
    {
        private readonly Client client;

        public PagesTests(SiteFixture site)
        {
            client = new Client(site);
        }

        [Fact]
        public void EveryPageOpensWithItsForm()
        {
            foreach (var page in new[]
            {
                "Workflow/Workflow_CallDemo.aspx",
                "Workflow/TaskMessage.aspx",
                "Workflow/Workflow.aspx",
                "Workflow/WorkflowDemo.aspx",
                "portal/sdkportlet/pb/portal/tasklist.aspx",
                "portal/sdkportlet/pb/portal/ixsanix_demo.aspx",
                "BRIDAVIKPlugin/test.aspx",
                "Dialog/DateFilter.aspx",
                "Dialog/FlowStep.aspx",
                "Dialog/FlowTrack.aspx",
                "Dialog/ViewDetail.aspx",
                "Dialog/FlowDialogs/Dialog_FlowInfo.aspx",
                "Dialog/FlowDialogs/Dialog_FreeTask.aspx",
                "selector/CommonInfoSelector.aspx",
                "Task/Dialog_SetAnnotate.aspx",
                "newgui/dialog/Task_Dialog/Default.aspx",
                "newgui/dialog/Task_Dialog/Outlook/SendBox.aspx",
                "newgui/frm/JobComponents/task/frmSelect.aspx",
                "Workflows/Advance.aspx",
                "Workflows/Task/Task_Process2.aspx",
                "Workflows/Task/Task_Process3.aspx",
            })
            {
                // Takes the file name after the last slash: "Workflows/Task/Task_Process2.aspx"
                // gives "Task_Process2.aspx", which the form posts to.
                var name = page.Substring(page.LastIndexOf('/') + 1);
                Assert.Contains($"<form method=\"post\" action=\"{name}\" id=\"form1\">", client.Get(page));
            }
        }

        [Fact]
        public void IxsanixDemoButtonPostsBack()
        {
            // PostBack fetches the page first so the view state and validation fields are current;
            // the button name and value mark which control fired.
            var answer = client.PostBack("portal/sdkportlet/pb/portal/ixsanix_demo.aspx", ("Button1", "Button1"));
            Assert.Contains("<input type=\"submit\" name=\"Button1\" value=\"Button1\" id=\"Button1\" />", answer);
        }
    }
}
