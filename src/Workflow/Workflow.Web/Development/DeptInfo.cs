/*
 * Loads one department's short name, last ID, typed ID path and full name path from the
 * organisation database, looked up by department code.
 */
using System;
using System.Data;


using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.DataObject;


namespace VALRELIO.Development.Web.Development
{
    /// <summary>
    /// 部门信息数据
    /// </summary>
    class DeptInfo
    {
        private string _deptID;
        private string _deptFID;
        private string _deptFName;
        private string _deptName;

        public string deptID
        {
            get { return _deptID; }
            set { _deptID = value; }
        }

        public string deptFID
        {
            get { return _deptFID; }
            set { _deptFID = value; }
        }

        public string deptFName
        {
            get { return _deptFName; }
            set { _deptFName = value; }
        }

        public string deptName
        {
            get { return _deptName; }
            set { _deptName = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sDeptCode">部门代码</param>
        public DeptInfo(string sDeptCode)
        {
            // The code is trimmed, upper-cased and has single quotes doubled, then compared with
            // UPPER(F_CODE), so the lookup ignores case and surrounding spaces.
            string strSql = string.Format("SELECT F_NAME, F_FULL_DEPT_ID, F_FULL_DEPT_NAME FROM T_ORG_DEPT WHERE UPPER(F_CODE)='{0}'", sDeptCode.Trim().ToUpper().Replace("'", "''"));

            DataSet m_oDataSet1 = GSqlDataAccess.SelectDataSet("valrelio_org", strSql);

            // Only the first matching row is read; if none match, Rows[0] throws.
            _deptName = m_oDataSet1.Tables[0].Rows[0]["F_NAME"].ToString();
            // deptID is the last '/'-separated segment of the full ID path, e.g. "1/5/12" gives
            // "12".
            _deptID = m_oDataSet1.Tables[0].Rows[0]["F_FULL_DEPT_ID"].ToString().Split('/')[m_oDataSet1.Tables[0].Rows[0]["F_FULL_DEPT_ID"].ToString().Split('/').Length - 1];
            // Each path segment gets a ".D" suffix, e.g. "1/5/12" becomes "1.D/5.D/12.D".
            _deptFID = m_oDataSet1.Tables[0].Rows[0]["F_FULL_DEPT_ID"].ToString().Replace("/", ".D/") + ".D";
            _deptFName = m_oDataSet1.Tables[0].Rows[0]["F_FULL_DEPT_NAME"].ToString();
        }
    }
}
