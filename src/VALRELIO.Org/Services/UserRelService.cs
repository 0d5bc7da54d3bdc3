/*
 * Reads a user's relation rows from the valrelio_org source and turns each F_REL_TYPE into a
 * QueryUser, keeping the query's row order.
 */
using System.Collections.Generic;
using System.Data;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Org.Services
{
    public class UserRelService : IUserRelService
    {
        // 用户的部门与岗位关系，主关系在前
        public QueryUser[] GetQueryUserByUserId(long userId)
        {
            string sql = string.Format("SELECT F_REL_TYPE FROM T_ORG_USER_REL WHERE F_USER_ID={0} ORDER BY F_IS_MAIN_REL DESC", userId);
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);
            List<QueryUser> list = new List<QueryUser>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                QueryUser qUser = new QueryUser();
                // A NULL column gives an empty string here, which int.Parse rejects with
                // FormatException.
                qUser.RelType = int.Parse(dr["F_REL_TYPE"].ToString());
                list.Add(qUser);
            }
            // When there are no rows the result is an empty array, not null.
            return list.ToArray();
        }
    }
}
