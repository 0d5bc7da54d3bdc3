/*
 * Code-behind for the Development page, which declares its form control and leaves Page_Load
 * empty.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace VALRELIO.Development.Web.Development
{
    public class Development : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
