/*
 * Initial wraps the token in a new context, stores it in the session, then loads the user's main
 * department name and stores a DataContextDictionary through DataContextManager. Current and its
 * properties read back that stored context, and SignOut clears both session entries and the
 * forms-authentication ticket.
 */
using System.Data;
using System.Web;
using System.Web.Security;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Services.Identification
{
    // 当前登录用户，保存在 ASP.NET 会话中
    public class SessionContext
    {
        private const string SessionKey = "VALRELIO.SessionContext";
        private BasicUserToken token;

        public static SessionContext Current
        {
            // Null before Initial has run in this session, or after SignOut.
            get { return HttpContext.Current.Session[SessionKey] as SessionContext; }
        }

        public int LangID
        {
            get { return token.LangID; }
        }

        public string UserID
        {
            get { return token.UserID; }
        }

        public string UserName
        {
            get { return token.UserName; }
        }

        public static void Initial(BasicUserToken basicUserToken)
        {
            SessionContext context = new SessionContext();
            context.token = basicUserToken;
            // The context is stored before the department query runs, so an exception in the query
            // leaves this entry set while the data context stays as it was.
            HttpContext.Current.Session[SessionKey] = context;

            // 数据上下文：用户 ID 与主部门名称
            string sDeptName = "";
            // UserID has to parse as a long: "42" gives WHERE R.F_USER_ID=42, and non-numeric text
            // throws FormatException.
            string sql = string.Format("SELECT D.F_NAME FROM T_ORG_USER_REL R, T_ORG_DEPT D WHERE R.F_USER_ID={0} AND R.F_IS_MAIN_REL=1 AND R.F_DEPT_ID=D.F_DEPT_ID", long.Parse(basicUserToken.UserID));
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);
            // If there is no main-relation row, DeptName stays an empty string.
            if (ds.Tables[0].Rows.Count > 0)
            {
                sDeptName = ds.Tables[0].Rows[0]["F_NAME"].ToString();
            }
            DataContextDictionary orgContext = new DataContextDictionary();
            orgContext["DeptName"] = sDeptName;
            DataContextDictionary dataContext = new DataContextDictionary();
            dataContext.UserID = basicUserToken.UserID;
            // The result has this shape: dataContext.UserID plus
            // dataContext["OrgContext"]["DeptName"].
            dataContext["OrgContext"] = orgContext;
            DataContextManager.SessionContext = dataContext;
        }

        public void SignOut()
        {
            HttpContext.Current.Session.Remove(SessionKey);
            DataContextManager.SessionContext = null;
            FormsAuthentication.SignOut();
        }
    }
}
