// 登录服务器客户端的替身：临时凭据取自 T_ID_TEMP_CREDENTIAL 中未过期的行（此处不发放凭据）
using System.Data;
using VALRELIO.Runtime.DataService;
using VALRELIO.Services.Identification.User;

namespace VALRELIO.Services.Identification.Client
{
    public class Authentication
    {
        public static readonly Authentication Instance = new Authentication();

        public IUserToken GetTokenByTempCredential(string credential)
        {
            string sql = "SELECT U.F_USER_ID, U.F_CODE, U.F_NAME FROM T_ID_TEMP_CREDENTIAL C, T_ORG_USER U WHERE C.F_CREDENTIAL=:F_CREDENTIAL AND C.F_EXPIRE_TIME>NOW() AND C.F_USER_ID=U.F_USER_ID";
            DataSet ds = GSqlDataAccess.SelectDataSet("default", sql, new DataParameter("@F_CREDENTIAL", credential, DbType.AnsiString));
            if (ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            BasicUserToken token = new BasicUserToken();
            token.UserID = ds.Tables[0].Rows[0]["F_USER_ID"].ToString();
            token.UserCode = ds.Tables[0].Rows[0]["F_CODE"].ToString();
            token.UserName = ds.Tables[0].Rows[0]["F_NAME"].ToString();
            return token;
        }
    }
}
