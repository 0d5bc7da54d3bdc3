// 工作流引擎的替身（引擎本身不在此重建）：当前登录用户在各部门中的身份
using System.Collections.Generic;
using System.Data;
using VALRELIO.Runtime.DataService;
using VALRELIO.Services.Identification;

namespace VALRELIO.Workflow.Orgs
{
    public class OrgUtils
    {
        public static List<OrgObject> GetCurrentUsers()
        {
            SessionContext current = SessionContext.Current;
            string sql = string.Format("SELECT D.F_FULL_DEPT_NAME FROM T_ORG_USER_REL R, T_ORG_DEPT D WHERE R.F_USER_ID={0} AND R.F_DEPT_ID=D.F_DEPT_ID", long.Parse(current.UserID));
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);
            List<OrgObject> list = new List<OrgObject>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                OrgObject orgObject = new OrgObject();
                orgObject.Name = current.UserName;
                orgObject.FullName = dr["F_FULL_DEPT_NAME"].ToString() + "/" + current.UserName;
                list.Add(orgObject);
            }
            return list;
        }
    }
}
