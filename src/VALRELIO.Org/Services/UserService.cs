/*
 * Looks up one user by code and joins the department table to fill User.Dept.
 */
using System.Data;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Org.Services
{
    public class UserService
    {
        public User GetUserByCode(string userCode)
        {
            // GSqlDataAccess rewrites :F_CODE to @F_CODE, which matches the parameter name passed
            // below.
            string sql = "SELECT U.F_USER_ID, D.F_FULL_DEPT_ID FROM T_ORG_USER U, T_ORG_DEPT D WHERE U.F_CODE=:F_CODE AND U.F_DEPT_ID=D.F_DEPT_ID";
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql, new DataParameter("@F_CODE", userCode, DbType.AnsiString));
            // An unknown code returns no rows, and indexing row 0 then throws.
            DataRow dr = ds.Tables[0].Rows[0];
            User user = new User();
            user.UserId = long.Parse(dr["F_USER_ID"].ToString());
            user.Dept = new Dept();
            user.Dept.FullDeptId = dr["F_FULL_DEPT_ID"].ToString();
            return user;
        }
    }
}
