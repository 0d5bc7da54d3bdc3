/*
 * Both members are getters only, so callers read a page but never set it.
 */
using System.Data;

namespace VALRELIO.Runtime.WebUI
{
    // 一页数据及总行数
    public interface IWebUIPager
    {
        int Total { get; }
        DataTable Data { get; }
    }
}
