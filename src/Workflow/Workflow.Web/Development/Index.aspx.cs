/*
 * Code-behind for the development start page. Page_Load reads the language and user from the
 * current session and looks up the user's main department name. It then fills public strings that
 * the markup shows as title, sign-out text, module headings and a login user line. A user must
 * already be logged in, because SessionContext.Current is read without a null check.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VALRELIO.Runtime;
using VALRELIO.Runtime.Core.Datas;
using VALRELIO.Runtime.Core.Entity.Structure;
using VALRELIO.Runtime.Core.Security;
using VALRELIO.Lang.Dictionary;
using VALRELIO.Org.Services;
using VALRELIO.Org.Structures;
using VALRELIO.Runtime.DataService;
using VALRELIO.Lang;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Identification;

namespace VALRELIO.Development.Web
{
    public class Index : System.Web.UI.Page
    {
        /// <summary>
        /// These strings stay null when LangID matches none of the three cases below.
        /// </summary>
        public string sDocumentTitle;
        public string sSignOutHint;
        public string sStandardModuleTitle;
        public string sCustomModuleTitle;

        public string sLoginUserInfo;

        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            int iLangID = SessionContext.Current.LangID;

            string deptName = "";

            // Two-step lookup: the main relation gives F_DEPT_ID, then T_ORG_DEPT gives the full
            // name with "/" replaced by "-"; a missing row at either step leaves deptName empty.
            string sql = string.Format("SELECT F_DEPT_ID FROM T_ORG_USER_REL WHERE F_USER_ID={0} AND F_IS_MAIN_REL=1", SessionContext.Current.UserID);
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                sql=string.Format("SELECT F_FULL_DEPT_NAME FROM T_ORG_DEPT WHERE F_DEPT_ID={0}", ds.Tables[0].Rows[0]["F_DEPT_ID"].ToString());
                ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    deptName = ds.Tables[0].Rows[0]["F_FULL_DEPT_NAME"].ToString().Replace("/", "-");
                }
            }

            ((VALRELIO.Runtime.Common.Context.DataContextDictionary)VALRELIO.Runtime.Common.Context.DataContextManager.SessionContext["OrgContext"]).GetValue("DeptName").ToString();

            // 0x0009 fills English text, 0x0404 traditional Chinese and 0x0804 simplified Chinese,
            // the same codes and login-line wording the handler's GetLoginUserInfo uses.
            switch (iLangID)
            {
                case 0x0009:
                    sDocumentTitle = "Braletor T6.0 developer platform frame";
                    sSignOutHint = "Sign out";
                    sStandardModuleTitle = "Standard Module";
                    sCustomModuleTitle = "Custom Module";

                    sLoginUserInfo = string.Format("　User Info: {0} ({1})", SessionContext.Current.UserName, deptName);
                    break;
                case 0x0404:
                    sDocumentTitle = "華建 T6.0 平臺應用開發框架";
                    sSignOutHint = "註銷";
                    sStandardModuleTitle = "標準功能模組";
                    sCustomModuleTitle = "定制功能模組";

                    sLoginUserInfo = string.Format("　登錄用戶: {0} ({1})", SessionContext.Current.UserName, deptName);
                    break;
                case 0x0804:
                    sDocumentTitle = "华建 T6.0 平台应用开发框架";
                    sSignOutHint = "注销";
                    sStandardModuleTitle = "标准功能模块";
                    sCustomModuleTitle = "定制功能模块";

                    sLoginUserInfo = string.Format("　登录用户: {0} ({1})", SessionContext.Current.UserName, deptName);
                    break;
            }
        }
    }
}
