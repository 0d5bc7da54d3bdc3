/*
 * Code-behind for the Development_Test page that exposes the application root URL to its markup
 * through sRootPath.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VALRELIO.Runtime.Core.Datas;
using VALRELIO.Lang.Dictionary;
using VALRELIO.Runtime.Core.Security;

namespace VALRELIO.Development.Web.Development
{
    public class Development_Test : System.Web.UI.Page
    {
        public string sRootPath;

        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The match ignores case, so a request ending in
            // /app/Development/Development_Test.aspx gives a root ending at /app/; any other path
            // makes IndexOf return -1 and Substring throw.
            int iLength = this.Request.Url.AbsoluteUri.ToUpper().IndexOf("DEVELOPMENT/DEVELOPMENT_TEST.ASPX");
            sRootPath = this.Request.Url.AbsoluteUri.Substring(0, iLength);
        }
    }
}
