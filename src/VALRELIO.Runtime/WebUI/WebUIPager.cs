/*
 * Holds one page of rows with the overall row count, both fixed at construction.
 */
using System.Data;

namespace VALRELIO.Runtime.WebUI
{
    public class WebUIPager : IWebUIPager
    {
        public WebUIPager(int total, DataTable data)
        {
            Total = total;
            Data = data;
        }

        public int Total { get; private set; }
        public DataTable Data { get; private set; }
    }
}
