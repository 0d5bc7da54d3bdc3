/*
 * Wraps GSqlDataAccess for the workflow pages, by default against one fixed connection key, and
 * rethrows database failures as XmlError holding the message, the SQL text and the stack trace, so
 * the Ajax handler can send them back as XML. A paged query first counts the total rows when the
 * caller does not already know it, then selects one page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Workflow.Web.Service
{
	public class DBAccess
	{
        /// <summary>
        /// Connection key used by every overload that takes none.
        /// </summary>
        static string sWorkflowsConnectionKey = "valrelio_workflow";

        public static int ExecuteNonQuery(string sSQL, params DataParameter[] parameters)
        {
            return ExecuteNonQuery(sWorkflowsConnectionKey, sSQL, parameters);
        }

        public static int ExecuteNonQuery(string sConnectionKey, string sSQL, params DataParameter[] parameters)
        {
            try
            {
                return GSqlDataAccess.ExecuteNonQuery(sConnectionKey, sSQL, parameters);
            }
            catch (Exception ex)
            {
                // Including the SQL text in the error lets the client show which statement failed;
                // Ajax.SetTaskCenterConfigName also searches this message for an index name.
                throw new XmlError(ex.Message + "\nSQL: " + sSQL + "\n" + ex.StackTrace);
            }
        }

        public static DataSet SelectDataSet(string sSQL)
        {
            return SelectDataSet(sWorkflowsConnectionKey, sSQL);
        }

        public static DataSet SelectDataSet(string sSQL, params DataParameter[] parameters)
        {
            try
            {
                return GSqlDataAccess.SelectDataSet(sWorkflowsConnectionKey, sSQL, parameters);
            }
            catch (Exception ex)
            {
                throw new XmlError(ex.Message + "\nSQL: " + sSQL + "\n" + ex.StackTrace);
            }
        }

        public static DataSet SelectDataSet(string sConnectionKey, string sSQL)
        {
            try
            {
                return GSqlDataAccess.SelectDataSet(sConnectionKey, sSQL);
            }
            catch (Exception ex)
            {
                throw new XmlError(ex.Message + "\nSQL: " + sSQL + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// A positive iTotalRecordCount skips the count query, so callers can pass back the total
        /// from an earlier page; zero or less triggers a recount.
        /// </summary>
        public static DataSet SelectDataSet(string sSQL, int iRecordCountPrePage, int iCurrentPage, ref int iTotalRecordCount)
        {
            if (iTotalRecordCount <= 0)
            {
                iTotalRecordCount = 0;

                // Removes an ORDER BY clause such as "order by F_ORDER, F_NAME desc" before
                // wrapping the query in a count, since ordering does not change the count.
                string pattern = @"(order\s+by\s+)([A-Za-z0-9_.]+)(\s+(desc|asc))?((\s*,\s*[A-Za-z0-9_.]+)(\s+(desc|asc))?)*";
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                string sCountSQL = "SELECT Count(1) AS F_Count FROM ( " + reg.Replace(sSQL, " ") + " ) A";

                try
                {
                    DataSet totalCountDataSet = GSqlDataAccess.SelectDataSet(sWorkflowsConnectionKey, sCountSQL);
                    if (totalCountDataSet.Tables.Count > 0
                        && totalCountDataSet.Tables[0].Rows.Count > 0)
                    {
                        iTotalRecordCount = int.Parse(totalCountDataSet.Tables[0].Rows[0]["F_Count"].ToString());
                    }
                }
                catch (Exception ex)
                {
                    throw new XmlError(ex.Message + "\nSQL: " + sCountSQL + "\n" + ex.StackTrace);
                }
            }

            // Substring(6) drops the leading "SELECT", so sSQL must begin with it; page size 20
            // and page 3 give "SELECT TOP 20 OFFSET 41" followed by the rest of the query.
            sSQL = string.Format("SELECT TOP {0} OFFSET {1} {2}", iRecordCountPrePage, iRecordCountPrePage * (iCurrentPage - 1) + 1, sSQL.Substring(6));
            return GSqlDataAccess.SelectDataSet(sWorkflowsConnectionKey, sSQL);
        }
	}
}
