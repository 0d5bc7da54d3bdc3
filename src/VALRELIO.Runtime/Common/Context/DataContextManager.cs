/*
 * Reads and writes one DataContextDictionary under a fixed session key of the current request.
 */
using System.Web;

namespace VALRELIO.Runtime.Common.Context
{
    // 数据上下文，登录时填写，保存在 ASP.NET 会话中
    public class DataContextManager
    {
        private const string SessionKey = "VALRELIO.DataContext";

        public static DataContextDictionary SessionContext
        {
            // Null when nothing was stored or the entry has another type.
            get { return HttpContext.Current.Session[SessionKey] as DataContextDictionary; }
            set { HttpContext.Current.Session[SessionKey] = value; }
        }
    }
}
