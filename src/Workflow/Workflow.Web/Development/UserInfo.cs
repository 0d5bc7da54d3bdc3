/*
 * Loads a user by code and builds their typed organisation path and full name path from several
 * queries on the organisation database. The user row gives the ID, name and default department. A
 * relation row of type 3, if present, supplies the department and a post ID. The department row
 * then starts the paths, an optional post replaces the name path and adds a ".P" segment, and the
 * user ID and name close both paths. Each query uses values read by the one before it, so the
 * order of steps matters.
 */
using System;
using System.Data;


using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.DataObject;


namespace VALRELIO.Development.Web.Development
{
    /// <summary>
    /// 用户信息数据
    /// </summary>
    class UserInfo
    {
        private long _userID;
        private string _userName;
        private string _userFID;
        private string _userFName;
        private string _userDptName;

        public long userID
        {
            get { return _userID; }
            set { _userID = value; }
        }

        public string userName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string userFID
        {
            get { return _userFID; }
            set { _userFID = value; }
        }

        public string userFName
        {
            get { return _userFName; }
            set { _userFName = value; }
        }

        public string userDptName
        {
            get { return _userDptName; }
            set { _userDptName = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sUserCode">用户代码</param>
        public UserInfo(string sUserCode)
        {
            // The code is trimmed, upper-cased and has quotes doubled, so the match ignores case
            // and surrounding spaces.
            string strSql = string.Format("SELECT F_USER_ID, F_NAME, F_DEPT_ID FROM T_ORG_USER WHERE UPPER(F_CODE)='{0}'", sUserCode.Trim().ToUpper().Replace("'", "''"));

            DataSet m_oDataSet = GSqlDataAccess.SelectDataSet("valrelio_org", strSql);

            _userID = int.Parse(m_oDataSet.Tables[0].Rows[0]["F_USER_ID"].ToString());
            _userName = m_oDataSet.Tables[0].Rows[0]["F_NAME"].ToString();
            string userDptId = m_oDataSet.Tables[0].Rows[0]["F_DEPT_ID"].ToString();
            // An empty post ID means no post segment is added further down.
            string userPostId = "";

            strSql = string.Format("SELECT U.F_DEPT_ID, R.F_DEPT_ID AS F_POST_ID FROM T_ORG_USER U, T_ORG_USER_REL R WHERE UPPER(U.F_CODE)='{0}' AND U.F_USER_ID=R.F_USER_ID AND R.F_REL_TYPE=3", sUserCode.Trim().ToUpper().Replace("'", "''"));
            m_oDataSet = GSqlDataAccess.SelectDataSet("valrelio_org", strSql);

            // Only the first relation row of type 3 is used; with none, the department from the
            // user row stays.
            if (m_oDataSet.Tables[0].Rows.Count > 0)
            {
                userDptId = m_oDataSet.Tables[0].Rows[0]["F_DEPT_ID"].ToString();
                userPostId = m_oDataSet.Tables[0].Rows[0]["F_POST_ID"].ToString();
            }

            // userDptId is inserted without quotes, so it must be numeric text.
            strSql = String.Format("SELECT F_NAME, F_FULL_DEPT_ID, F_FULL_DEPT_NAME FROM T_ORG_DEPT WHERE F_DEPT_ID={0}",userDptId);
            DataSet m_oDataSet1 = GSqlDataAccess.SelectDataSet("valrelio_org", strSql);

            _userDptName = m_oDataSet1.Tables[0].Rows[0]["F_NAME"].ToString();
            // Each department segment gets a ".D" suffix and a trailing "/", e.g. "1/5" becomes
            // "1.D/5.D/".
            _userFID = m_oDataSet1.Tables[0].Rows[0]["F_FULL_DEPT_ID"].ToString().Replace("/", ".D/") + ".D/";
            _userFName = m_oDataSet1.Tables[0].Rows[0]["F_FULL_DEPT_NAME"].ToString() + "/";

            if (userPostId.Trim() != "")
            {
                _userFID = _userFID + userPostId + ".P/";

                strSql = String.Format("SELECT F_FULL_DEPT_NAME FROM T_ORG_DEPT WHERE F_DEPT_ID={0}", userPostId);
                DataSet m_oDataSet2 = GSqlDataAccess.SelectDataSet("valrelio_org", strSql);

                // With a post, the name path is the post's full name instead of the department's.
                _userFName = m_oDataSet2.Tables[0].Rows[0]["F_FULL_DEPT_NAME"].ToString() + "/";                
            }

            // E.g. department path "1/5", post 9 and user 42 give "1.D/5.D/9.P/42.S"; without a
            // post the result is "1.D/5.D/42.S".
            _userFID = _userFID + _userID.ToString() + ".S";
            _userFName = _userFName + _userName;
        }
    }
}
