/*
 * Page whose Button1 click handler calls SendMsg. SendMsg assembles a sender identity and a
 * receiver list for an instant message and then creates an AppMessageProxy. Page_Load does
 * nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VALRELIO.Workflow.TaskMessage.Controllers;
using VALRELIO.Services.Identification.Client;
using VALRELIO.IM.Message;

namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class GXT_Workflow_Demo : System.Web.UI.Page
    {
       protected void Page_Load(object sender, EventArgs e)
        { 
        }
        /// <summary>
        /// Every receiver is added with the same 888 platform value that is used for the sender's
        /// nPlatID.
        /// </summary>
        private void SendMsg()
        {
            IM_UserUUID UserUUID = new IM_UserUUID();
            UserUUID.nUserID = 1003;
            UserUUID.nPlatID = 888;
           
            IM_MsgRecerverList Receivers = new IM_MsgRecerverList();
            Receivers.AddReceiver(888, 1004);
            Receivers.AddReceiver(888, 1009);
            Receivers.AddReceiver(888, 2052);
            Receivers.AddReceiver(888, 4007);
            
            AppMessageProxy proxy = new AppMessageProxy();
        }
        /// <summary>
        /// Each click runs SendMsg anew, so all its objects are rebuilt on every postback.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            SendMsg();
        }
    }
}
