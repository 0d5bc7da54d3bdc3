/*
 * Each static call resolves a named source through GSqlDataAccessFactory, opens its own
 * MySqlConnection, and gets its command from CreateCommand, which rewrites the SQL with ToMariaDB
 * and binds the parameters. SelectDataSet lets MySqlDataAdapter.Fill open and close the
 * connection, while ExecuteNonQuery opens it itself and returns the affected row count. Connection
 * and command are disposed at the end of each call.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace VALRELIO.Runtime.DataService
{
    // 数据源访问：把平台的 SQL 写法（:NAME 参数、TOP n OFFSET m、DELETE 表名）转成 MariaDB 的 SQL 后执行
    public class GSqlDataAccess
    {
        private string sProviderName;
        private string sConnectionString;

        public GSqlDataAccess(string providerName, string connectionString)
        {
            sProviderName = providerName;
            sConnectionString = connectionString;
        }

        public string ConnectionString
        {
            // Only reports the settings with the provider in front; connections are built from
            // sConnectionString, without it.
            get { return string.Format("Provider={0};{1}", sProviderName, sConnectionString); }
        }

        public static DataSet SelectDataSet(string dataSource, string sql, params DataParameter[] parameters)
        {
            GSqlDataAccess da = GSqlDataAccessFactory.GetDataAccess(dataSource);
            using (MySqlConnection conn = new MySqlConnection(da.sConnectionString))
            using (MySqlCommand cmd = da.CreateCommand(conn, sql, parameters))
            {
                DataSet ds = new DataSet("DataSet");
                new MySqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        public static int ExecuteNonQuery(string dataSource, string sql, params DataParameter[] parameters)
        {
            GSqlDataAccess da = GSqlDataAccessFactory.GetDataAccess(dataSource);
            using (MySqlConnection conn = new MySqlConnection(da.sConnectionString))
            using (MySqlCommand cmd = da.CreateCommand(conn, sql, parameters))
            {
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        private MySqlCommand CreateCommand(MySqlConnection conn, string sql, DataParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand(ToMariaDB(sql), conn);
            if (parameters != null)
            {
                foreach (DataParameter p in parameters)
                {
                    // A null value is sent as DBNull.Value, and the declared DbType then replaces
                    // the type that AddWithValue inferred.
                    MySqlParameter mp = cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                    mp.DbType = p.Type;
                }
            }
            return cmd;
        }

        private static string ToMariaDB(string sql)
        {
            // :NAME 参数（引号内的文字除外）
            StringBuilder sb = new StringBuilder();
            char cQuote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (cQuote != '\0')
                {
                    // Inside a quoted run every character is copied unchanged until the same quote
                    // character closes it, so ':x' in a literal stays as it is.
                    if (c == cQuote) cQuote = '\0';
                }
                else if (c == '\'' || c == '"' || c == '`')
                {
                    cQuote = c;
                }
                else if (c == ':' && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_'))
                {
                    c = '@';
                }
                sb.Append(c);
            }
            sql = sb.ToString();

            // SELECT TOP n [OFFSET m] ...，m 从 1 开始
            Match m = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)(?:\s+OFFSET\s+(\d+))?\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success)
            {
                // Example: SELECT TOP 10 OFFSET 21 * FROM T; becomes SELECT * FROM T LIMIT 10
                // OFFSET 20, and OFFSET 0 or no OFFSET gives 0.
                int iOffset = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) - 1 : 0;
                // Trailing spaces and semicolons are trimmed so that LIMIT lands at the end of the
                // statement.
                sql = string.Format("SELECT {0} LIMIT {1} OFFSET {2}", m.Groups[3].Value.TrimEnd(' ', ';'), m.Groups[1].Value, Math.Max(iOffset, 0));
            }

            // DELETE 表名 WHERE ...
            return Regex.Replace(sql, @"^(\s*DELETE)\s+(?!FROM\s)", "$1 FROM ", RegexOptions.IgnoreCase);
        }
    }
}
