/*
 * Serves an AJAX XML endpoint for the workflow web pages, with the request's Function value
 * choosing the operation. One group of operations manages task-center configurations in
 * T_WF_TASK_CENTER_CONFIG: tree listing, create, copy, rename, soft delete into a recycle bin,
 * restore, purge, default selection, and per-language load and save of config data. The other
 * group reads the process catalog tree (T_WF_PCATALOG) and processes (T_WF_PROCESS). Each
 * operation reads its own request parameters, queries through Service.DBAccess, and writes a
 * Service.XmlResult. Any exception raised along the way is turned into an XML error response by
 * ProcessRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Workflow.Web
{
    public class Ajax : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Returning false makes ASP.NET create a new handler for each request; the class keeps no
        /// per-request fields either way.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // This is set before dispatch, so results and the error output from the catch block
            // below are both sent as UTF-8 XML.
            context.Response.ContentType = "text/xml;charset=utf-8";
            // Picks the operation; each method then reads its own parameters from the same
            // request.
            var sFunction = context.Request["Function"];

            try
            {
                switch (sFunction)
                {
                    case "GetTaskCenterConfigNode":
                        GetTaskCenterConfigNode(context);
                        break;
                    case "AddTaskCenterConfig":
                        AddTaskCenterConfig(context);
                        break;
                    case "DuplicateTaskCenterConfig":
                        DuplicateTaskCenterConfig(context);
                        break;
                    case "SetTaskCenterConfigName":
                        SetTaskCenterConfigName(context);
                        break;
                    case "GetTaskCenterConfigName":
                        GetTaskCenterConfigName(context);
                        break;
                    case "DeleteTaskCenterConfig":
                        DeleteTaskCenterConfig(context);
                        break;
                    case "DefaultTaskCenterConfig":
                        DefaultTaskCenterConfig(context);
                        break;
                    case "EmptyRecycleTaskCenterConfig":
                        EmptyRecycleTaskCenterConfig(context);
                        break;
                    case "RestoreTaskCenterConfig":
                        RestoreTaskCenterConfig(context);
                        break;
                    case "GetTaskCenterConfig":
                        GetTaskCenterConfig(context);
                        break;
                    case "SaveTaskCenterConfig":
                        SaveTaskCenterConfig(context);
                        break;
                    case "GetCatalogNode":
                        GetCatalogNode(context);
                        break;
                    case "GetCatalogList":
                        GetCatalogList(context);
                        break;
                    case "GetClassTree":
                        GetClassTree(context);
                        break;
                    case "GetProcessList":
                        GetProcessList(context);
                        break;
                    case "GetProcessInfo":
                        GetProcessInfo(context);
                        break;
                    // A missing or unknown Function ends up here and is reported as XML through
                    // the catch block, like any other error.
                    default:
                        throw new Service.XmlError(string.Format(Res.Str["errorFormatCantFindFunction"], sFunction));
                }
            }
            catch (Exception ex)
            {
                // XmlError is assignable to XmlResultException, so errors thrown on purpose keep
                // their prepared result, while any other exception is wrapped with its message and
                // stack trace.
                Service.XmlResultException ret = null;
                if (ex is Service.XmlResultException)
                {
                    ret = ex as Service.XmlResultException;
                }
                else
                {
                    ret = new Service.XmlError(ex.Message + "\n" + ex.StackTrace);
                }
                ret.result.Output(context);
            }
        }

        /// <summary>
        /// Builds the column-name suffix from the first Accept-Language entry: "zh-CN" gives
        /// "zh_CN", so data columns become e.g. F_CONFIG_DATA_zh_CN; the regex leaves only letters,
        /// digits and underscores in the SQL text.
        /// </summary>
        private static string GetLanguageSuffix(HttpContext context)
        {
            return Regex.Replace(context.Request.UserLanguages[0].Replace("-", "_"), "[^A-Za-z0-9_]", "");
        }

        #region Workflow
        /// <summary>
        /// Returns one tree level: nodeID "-1" is the root, listing live configs plus a recycle
        /// node with id "0"; opening that node lists deleted configs.
        /// </summary>
        private void GetTaskCenterConfigNode(HttpContext context)
        {
            var nodeID = context.Request["nodeID"];
            // "-1" selects live rows (F_DELETED=0); any other nodeID selects deleted rows, sorted
            // by F_ORDER.
            var sSql = string.Format("SELECT F_ID, F_NAME, F_DEFAULT FROM T_WF_TASK_CENTER_CONFIG WHERE F_DELETED={0} ORDER BY F_ORDER", (nodeID == "-1" ? 0 : 1));
            var ds = Service.DBAccess.SelectDataSet(sSql);
            var xr = new Service.XmlResult();
            var r = xr.xmlDoc.DocumentElement;
            var tree = xr.xmlDoc.CreateElement("tree");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                var node = xr.xmlDoc.CreateElement("n");
                node.SetAttribute("id", dr["F_ID"].ToString());
                // The current default configuration gets a different icon.
                node.SetAttribute("img", dr["F_DEFAULT"].ToString() == "1" ? "defaultTaskCenterConfig.png" : "taskCenterConfig.png");
                // Deleted rows carry a "_" plus 36-character GUID suffix added by
                // DeleteTaskCenterConfig, so inside the recycle node the last 37 characters are
                // cut to show the name the user gave.
                node.SetAttribute("txt", (nodeID == "0" ? dr["F_Name"].ToString().Substring(0, dr["F_Name"].ToString().Length - 37) : dr["F_Name"].ToString()));
                // Config nodes never have children.
                node.SetAttribute("hc", "0");
                tree.AppendChild(node);
            }

            // Only the root level gets the recycle node, whose icon and child count both come from
            // the number of deleted rows.
            if (nodeID == "-1")
            {
                sSql = "SELECT Count(1) AS F_COUNT FROM T_WF_TASK_CENTER_CONFIG WHERE F_DELETED=1";
                var ds1 = Service.DBAccess.SelectDataSet(sSql);
                var iCount = int.Parse(ds1.Tables[0].Rows[0]["F_COUNT"].ToString());
                var node = xr.xmlDoc.CreateElement("n");
                node.SetAttribute("id", "0");
                node.SetAttribute("img", iCount == 0 ? "recycleEmpty.png" : "recycleFull.png");
                node.SetAttribute("txt", Res.Str["textRecycle"]);
                node.SetAttribute("hc", iCount.ToString());
                tree.AppendChild(node);
            }
            r.AppendChild(tree);
            xr.Output(context);
        }

        /// <summary>
        /// Inserts a new live config with ID sConfigID, copying the current language's config data
        /// from sBaseConfigID or from a fixed built-in config ID when none is given; the unique
        /// name chosen is returned through sConfigName.
        /// </summary>
        private void NewTaskCenterConfig(HttpContext context, string sConfigID, ref string sConfigName, string sBaseConfigID = null)
        {
            var sSql = string.Format("SELECT F_NAME, F_CONFIG_DATA_{0} FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID=:F_ID", GetLanguageSuffix(context));
            var ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_ID", sBaseConfigID == null ? "774d99d7-02bf-42ec-9e27-caeaa699f512" : sBaseConfigID, DbType.AnsiString));
            // Only the column for the caller's language is read; an unknown base ID returns no
            // rows and Rows[0] throws.
            var sConfigData = ds.Tables[0].Rows[0]["F_CONFIG_DATA_" + GetLanguageSuffix(context)].ToString();
            var sTempName = Res.Str["textNewTaskCenterConfig"];
            sConfigName = sTempName;
            var iCount = 2;
            sSql = "SELECT COUNT(1) AS F_COUNT FROM T_WF_TASK_CENTER_CONFIG WHERE F_NAME=:F_NAME";
            ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_NAME", sConfigName, DbType.AnsiString));
            // Tries the localized base name, then "(2)", "(3)" and so on until no row has that
            // name: if "New" and "New(2)" exist, the result is "New(3)".
            while (int.Parse(ds.Tables[0].Rows[0]["F_COUNT"].ToString()) != 0)
            {
                sConfigName = string.Format("{0}({1})", sTempName, iCount++);
                sSql = "SELECT COUNT(1) AS F_COUNT FROM T_WF_TASK_CENTER_CONFIG WHERE F_NAME=:F_NAME";
                ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_NAME", sConfigName, DbType.AnsiString));
            }

            var iMaxOrder = 0;
            sSql = "SELECT MAX(F_ORDER) AS F_ORDER FROM T_WF_TASK_CENTER_CONFIG WHERE F_DELETED=0";
            ds = Service.DBAccess.SelectDataSet(sSql);
            // MAX is NULL when no live rows exist, leaving order 0; otherwise the new row goes one
            // past the highest live order, e.g. max 4 gives 5.
            if (ds.Tables[0].Rows.Count > 0 && !ds.Tables[0].Rows[0].IsNull("F_ORDER"))
            {
                iMaxOrder = int.Parse(ds.Tables[0].Rows[0]["F_ORDER"].ToString()) + 1;
            }

            // Only the caller's language column gets the copied data, and the new row starts as
            // neither default nor deleted.
            sSql = string.Format("INSERT INTO T_WF_TASK_CENTER_CONFIG(F_ID, F_NAME, F_ORDER, F_CONFIG_DATA_{0}, F_DEFAULT, F_DELETED) VALUES(:F_ID, :F_NAME, :F_ORDER, :F_CONFIG_DATA, 0, 0)", GetLanguageSuffix(context));
            var dps = new DataParameter[4];
            var index = 0;
            dps[index++] = new DataParameter("@F_ID", sConfigID, DbType.AnsiString);
            dps[index++] = new DataParameter("@F_NAME", sConfigName, DbType.AnsiString);
            dps[index++] = new DataParameter("@F_ORDER", iMaxOrder, DbType.Int32);
            dps[index++] = new DataParameter("@F_CONFIG_DATA", sConfigData, DbType.AnsiString);
            Service.DBAccess.ExecuteNonQuery(sSql, dps);
        }

        /// <summary>
        /// Creates a config from the built-in base and returns its new ID and generated name.
        /// </summary>
        private void AddTaskCenterConfig(HttpContext context)
        {
            var sConfigID = Guid.NewGuid().ToString();
            var sConfigName = "";
            NewTaskCenterConfig(context, sConfigID, ref sConfigName);
            var xr = new Service.XmlResult();
            var r = xr.xmlDoc.DocumentElement;
            r.AppendChild(xr.NewElement("configID", sConfigID));
            r.AppendChild(xr.NewElement("configName", sConfigName));
            xr.Output(context);
        }

        /// <summary>
        /// Same as AddTaskCenterConfig but copies the config named by the configID parameter.
        /// </summary>
        private void DuplicateTaskCenterConfig(HttpContext context)
        {
            var sConfigID = Guid.NewGuid().ToString();
            var sConfigName = "";
            NewTaskCenterConfig(context, sConfigID, ref sConfigName, context.Request["configID"]);
            var xr = new Service.XmlResult();
            var r = xr.xmlDoc.DocumentElement;
            r.AppendChild(xr.NewElement("configID", sConfigID));
            r.AppendChild(xr.NewElement("configName", sConfigName));
            xr.Output(context);
        }

        /// <summary>
        /// Renames a config; duplicate names are refused by the database index, not checked here.
        /// </summary>
        private void SetTaskCenterConfigName(HttpContext context)
        {
            var sSql = "UPDATE T_WF_TASK_CENTER_CONFIG SET F_NAME=:F_NAME WHERE F_ID=:F_ID";
            var dps = new DataParameter[2];
            dps[0] = new DataParameter("@F_NAME", context.Request["configName"], DbType.AnsiString);
            dps[1] = new DataParameter("@F_ID", context.Request["configID"], DbType.AnsiString);

            try
            {
                Service.DBAccess.ExecuteNonQuery(sSql, dps);
            }
            catch (Exception ex)
            {
                // DBAccess rethrows database failures as XmlError with the original message, so
                // finding the unique index name in it identifies a duplicate and swaps in a
                // localized message; other errors pass on unchanged.
                if (ex.Message.IndexOf("IDX_WF_TASK_CENTER_CONFIG_NAME") > -1)
                {
                    throw new Service.XmlError(string.Format(Res.Str["errorFormatTaskCenterConfigExists"], context.Request["configName"]));
                }
                else throw ex;
            }

            new Service.XmlResult().Output(context);
        }

        /// <summary>
        /// An unknown configID gives no row, so Rows[0] throws and ProcessRequest reports it as an
        /// error.
        /// </summary>
        private void GetTaskCenterConfigName(HttpContext context)
        {
            var sSql = "SELECT F_NAME FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID=:F_ID";
            var ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_ID", context.Request["configID"], DbType.AnsiString));
            var xr = new Service.XmlResult();
            xr.xmlDoc.DocumentElement.AppendChild(xr.NewElement("configName", ds.Tables[0].Rows[0]["F_NAME"].ToString()));
            xr.Output(context);
        }

        /// <summary>
        /// Soft-deletes a config into the recycle bin; a config that is missing or already deleted
        /// raises a localized error instead.
        /// </summary>
        private void DeleteTaskCenterConfig(HttpContext context)
        {
            var sSql = "SELECT F_NAME, F_DEFAULT FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID=:F_ID AND F_DELETED=0";
            var ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_ID", context.Request["configID"], DbType.AnsiString));
            if (ds.Tables[0].Rows.Count == 0) throw new Service.XmlError(Res.Str["errorTaskCenterConfigAlreadyDeleted"]);
            // Appending "_" and a new GUID keeps the deleted row's name distinct from live names,
            // so the name can be reused; GetTaskCenterConfigNode and RestoreTaskCenterConfig strip
            // these 37 characters again.
            var sConfigName = ds.Tables[0].Rows[0]["F_NAME"].ToString() + "_" + Guid.NewGuid().ToString();
            var bDefault = ds.Tables[0].Rows[0]["F_DEFAULT"].ToString() == "1";

            sSql = "UPDATE T_WF_TASK_CENTER_CONFIG SET F_DELETED=1, F_NAME=:F_NAME WHERE F_ID=:F_ID";
            var dps = new DataParameter[2];
            dps[0] = new DataParameter("@F_NAME", sConfigName, DbType.AnsiString);
            dps[1] = new DataParameter("@F_ID", context.Request["configID"], DbType.AnsiString);
            Service.DBAccess.ExecuteNonQuery(sSql, dps);

            // If the deleted config was the default, its flag is cleared and the fixed built-in
            // config becomes the default.
            if (bDefault)
            {
                sSql = "UPDATE T_WF_TASK_CENTER_CONFIG SET F_DEFAULT=0 WHERE F_ID=:F_ID";
                Service.DBAccess.ExecuteNonQuery(sSql, new DataParameter("@F_ID", context.Request["configID"], DbType.AnsiString));

                Service.DBAccess.ExecuteNonQuery("UPDATE T_WF_TASK_CENTER_CONFIG SET F_DEFAULT=1 WHERE F_ID='774d99d7-02bf-42ec-9e27-caeaa699f512'");
            }

            new Service.XmlResult().Output(context);
        }

        /// <summary>
        /// Clears the flag on every row before setting it on the chosen one, so only one config is
        /// default; the order of the two updates matters.
        /// </summary>
        private void DefaultTaskCenterConfig(HttpContext context)
        {
            Service.DBAccess.ExecuteNonQuery("UPDATE T_WF_TASK_CENTER_CONFIG SET F_DEFAULT=0");

            var sSql = "UPDATE T_WF_TASK_CENTER_CONFIG SET F_DEFAULT=1 WHERE F_ID=:F_ID";
            Service.DBAccess.ExecuteNonQuery(sSql, new DataParameter("@F_ID", context.Request["configID"], DbType.AnsiString));

            new Service.XmlResult().Output(context);
        }

        /// <summary>
        /// Permanently removes every config in the recycle bin.
        /// </summary>
        private void EmptyRecycleTaskCenterConfig(HttpContext context)
        {
            var sSql = "DELETE T_WF_TASK_CENTER_CONFIG WHERE F_DELETED=1";
            Service.DBAccess.ExecuteNonQuery(sSql);
            new Service.XmlResult().Output(context);
        }

        /// <summary>
        /// Takes a config out of the recycle bin, giving it back its name or the first free
        /// numbered variant.
        /// </summary>
        private void RestoreTaskCenterConfig(HttpContext context)
        {
            var sSql = "SELECT F_NAME FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID=:F_ID AND F_DELETED=1";
            var ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_ID", context.Request["configID"], DbType.AnsiString));
            if (ds.Tables[0].Rows.Count == 0) throw new Service.XmlError(Res.Str["errorTaskCenterConfigAlreadyRestored"]);
            var sConfigName = ds.Tables[0].Rows[0]["F_NAME"].ToString();
            // Removes the 37-character "_GUID" suffix: "Sales_" plus a GUID becomes "Sales".
            sConfigName = sConfigName.Substring(0, sConfigName.Length - 37);

            var iCount = 2;
            var sTempName = sConfigName;
            sSql = "SELECT COUNT(1) AS F_COUNT FROM T_WF_TASK_CENTER_CONFIG WHERE F_NAME=:F_NAME";
            ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_NAME", sTempName, DbType.AnsiString));
            // Same numbering as NewTaskCenterConfig: if "Sales" is taken by a live config,
            // "Sales(2)" is tried next, and so on.
            while (int.Parse(ds.Tables[0].Rows[0]["F_COUNT"].ToString()) != 0)
            {
                sTempName = string.Format("{0}({1})", sConfigName, iCount++);
                sSql = "SELECT COUNT(1) AS F_COUNT FROM T_WF_TASK_CENTER_CONFIG WHERE F_NAME=:F_NAME";
                ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_NAME", sTempName, DbType.AnsiString));
            }

            sSql = "UPDATE T_WF_TASK_CENTER_CONFIG SET F_DELETED=0, F_NAME=:F_NAME WHERE F_ID=:F_ID";
            var dps = new DataParameter[2];
            dps[0] = new DataParameter("@F_NAME", sTempName, DbType.AnsiString);
            dps[1] = new DataParameter("@F_ID", context.Request["configID"], DbType.AnsiString);
            Service.DBAccess.ExecuteNonQuery(sSql, dps);

            new Service.XmlResult().Output(context);
        }

        /// <summary>
        /// Returns the config data stored in the column for the caller's language.
        /// </summary>
        private void GetTaskCenterConfig(HttpContext context)
        {
            var sSql = string.Format("SELECT F_CONFIG_DATA_{0} FROM T_WF_TASK_CENTER_CONFIG WHERE F_ID=:F_ID", GetLanguageSuffix(context));
            var ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_ID", context.Request["configID"], DbType.AnsiString));
            var xr = new Service.XmlResult();
            xr.xmlDoc.DocumentElement.AppendChild(xr.NewElement("configData", ds.Tables[0].Rows[0]["F_CONFIG_DATA_" + GetLanguageSuffix(context)].ToString()));
            xr.Output(context);
        }

        /// <summary>
        /// Writes configData into the caller's language column only; other language columns are
        /// left as they are.
        /// </summary>
        private void SaveTaskCenterConfig(HttpContext context)
        {
            var sSql = string.Format("UPDATE T_WF_TASK_CENTER_CONFIG SET F_CONFIG_DATA_{0}=:F_CONFIG_DATA WHERE F_ID=:F_ID", GetLanguageSuffix(context));
            var dps = new DataParameter[2];
            dps[0] = new DataParameter("@F_CONFIG_DATA", context.Request["configData"], DbType.AnsiString);
            dps[1] = new DataParameter("@F_ID", context.Request["configID"], DbType.AnsiString);
            Service.DBAccess.ExecuteNonQuery(sSql, dps);
            new Service.XmlResult().Output(context);
        }
        #endregion

        #region Process
        /// <summary>
        /// Returns one level of the process catalog: nodeID "-1" gives root catalogs (F_PID IS
        /// NULL), any other value gives that catalog's non-deleted children.
        /// </summary>
        private void GetCatalogNode(HttpContext context)
        {
            var sSql = string.Format(
                "SELECT * FROM T_WF_PCATALOG WHERE {0} AND F_DELETED=0 ORDER BY F_ORDER_NO",
                context.Request["nodeID"] == "-1" ? "F_PID IS NULL" : "F_PID=:F_PID");
            // The root query has no parameter, so the overload without parameters is used for it.
            var ds = context.Request["nodeID"] == "-1"
                ? Service.DBAccess.SelectDataSet(sSql)
                : Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_PID", context.Request["nodeID"], DbType.AnsiString));
            var xr = new Service.XmlResult();
            var r = xr.xmlDoc.DocumentElement;
            var tree = xr.xmlDoc.CreateElement("tree");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // One extra count query per row supplies the number of live child catalogs shown
                // as hc.
                sSql = "SELECT Count(1) AS F_COUNT FROM T_WF_PCATALOG WHERE F_PID=:F_PID AND F_DELETED=0";
                var ds1 = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_PID", dr["F_ID"].ToString(), DbType.AnsiString));
                var node = xr.xmlDoc.CreateElement("n");
                node.SetAttribute("id", dr["F_ID"].ToString());
                node.SetAttribute("img", "taskCenterConfig.png");
                node.SetAttribute("txt", dr["F_Name"].ToString());
                node.SetAttribute("hc", ds1.Tables[0].Rows[0]["F_COUNT"].ToString());
                // codes and names carry the catalog's full code and full name paths for the
                // client.
                node.SetAttribute("codes", dr["F_FULL_CODE"].ToString());
                node.SetAttribute("names", dr["F_FULL_NAME"].ToString());
                tree.AppendChild(node);
            }
            r.AppendChild(tree);
            xr.Output(context);
        }

        /// <summary>
        /// Returns catalogs matched by full code for a comma-separated list; an empty list means
        /// every catalog.
        /// </summary>
        private void GetCatalogList(HttpContext context)
        {
            //catalogIDList留空时，表示全部目录
            var catalogIDList = context.Request["catalogIDList"].Trim();
            if (catalogIDList == "")
            {
                // A fixed one-row DataSet XML with F_ID -1 and the localized "all catalogs" text
                // stands for the whole catalog.
                new Service.XmlResult("<?xml version='1.0' encoding='utf-8'?><DataSet><Table><F_ID>-1</F_ID><F_NAME>" + Res.Str["textTaskCenterConfigAllCatalog"] + "</F_NAME></Table></DataSet>", false).Output(context);
                return;
            }
            // Slashes become dots before splitting: "a/b,c" gives codes "a.b" and "c", bound as
            // :F_CODE0 and :F_CODE1 in the IN list.
            var catalogCodes = catalogIDList.Replace("/", ".").Split(',');
            var paramNames = new string[catalogCodes.Length];
            var dps = new DataParameter[catalogCodes.Length];
            for (var i = 0; i < catalogCodes.Length; i++)
            {
                paramNames[i] = ":F_CODE" + i;
                dps[i] = new DataParameter("@F_CODE" + i, catalogCodes[i], DbType.AnsiString);
            }
            var sSql = string.Format("SELECT F_FULL_CODE AS F_ID, F_FULL_NAME AS F_NAME FROM T_WF_PCATALOG WHERE F_FULL_CODE IN ({0})", string.Join(", ", paramNames));
            var ds = Service.DBAccess.SelectDataSet(sSql, dps);
            new Service.XmlResult(ds).Output(context);
        }

        /// <summary>
        /// Returns one level of the non-process catalog tree; classID "-1" means the root level,
        /// which the condition string can narrow to listed IDs.
        /// </summary>
        private void GetClassTree(HttpContext context)
        {
            string sSql = "";
            var dps = new List<DataParameter>();
            if (context.Request["classID"].Trim() == "-1")
            {
                var classIDs = new List<string>();
                var condition = context.Request["condition"];
                if (condition.Trim() != "")
                {
                    // condition is parsed like a query string: "classID=x&classID=y&k=v" collects
                    // x and y and ignores other keys.
                    foreach (var cp in condition.Split('&'))
                    {
                        var pv = cp.Split('=');
                        if (pv[0] == "classID")
                        {
                            classIDs.Add(pv[1]);
                        }
                    }
                }
                if (classIDs.Count == 0)
                {
                    // The LEFT JOIN counts each catalog's live non-process children as F_COUNT;
                    // catalogs without children get NULL.
                    sSql = "SELECT C.*, CC.F_COUNT FROM T_WF_PCATALOG C LEFT JOIN (SELECT F_PID, Count(F_ID) AS F_COUNT FROM T_WF_PCATALOG WHERE F_KIND<>'process' AND F_DELETED=0 GROUP BY F_PID) CC ON C.F_ID=CC.F_PID WHERE C.F_PID IS NULL AND C.F_KIND<>'process' AND C.F_DELETED=0 ORDER BY F_ORDER_NO, F_NAME";
                }
                else
                {
                    var paramNames = new string[classIDs.Count];
                    for (var i = 0; i < classIDs.Count; i++)
                    {
                        paramNames[i] = ":F_CLASS_ID" + i;
                        dps.Add(new DataParameter("@F_CLASS_ID" + i, classIDs[i], DbType.AnsiString));
                    }
                    sSql = string.Format("SELECT C.*, CC.F_COUNT FROM T_WF_PCATALOG C LEFT JOIN (SELECT F_PID, Count(F_ID) AS F_COUNT FROM T_WF_PCATALOG WHERE F_KIND<>'process' AND F_DELETED=0 GROUP BY F_PID) CC ON C.F_ID=CC.F_PID WHERE C.F_ID IN ({0}) AND C.F_KIND<>'process' AND C.F_DELETED=0 ORDER BY F_ORDER_NO, F_NAME", string.Join(", ", paramNames));
                }
            }
            else
            {
                sSql = "SELECT C.*, CC.F_COUNT FROM T_WF_PCATALOG C LEFT JOIN (SELECT F_PID, Count(F_ID) AS F_COUNT FROM T_WF_PCATALOG WHERE F_KIND<>'process' AND F_DELETED=0 GROUP BY F_PID) CC ON C.F_ID=CC.F_PID WHERE C.F_PID=:F_PID AND C.F_KIND<>'process' AND C.F_DELETED=0 ORDER BY F_ORDER_NO, F_NAME";
                dps.Add(new DataParameter("@F_PID", context.Request["classID"], DbType.AnsiString));
            }
            var xr = new Service.XmlResult();
            var r = xr.xmlDoc.DocumentElement;
            var tree = xr.xmlDoc.CreateElement("tree");
            var ds = Service.DBAccess.SelectDataSet(sSql, dps.ToArray());
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                var node = xr.xmlDoc.CreateElement("n");
                node.SetAttribute("id", dr["F_ID"].ToString());
                // The icon name comes from the row's kind, e.g. kind "folder" gives "folder.gif".
                node.SetAttribute("img", dr["F_KIND"].ToString() + ".gif");
                node.SetAttribute("txt", dr["F_Name"].ToString());
                // A NULL count from the LEFT JOIN becomes an empty string here.
                node.SetAttribute("hc", dr["F_Count"].ToString());
                tree.AppendChild(node);
            }
            r.AppendChild(tree);
            xr.Output(context);
        }

        /// <summary>
        /// Lists processes for the client grid with sort column and direction taken from the
        /// request.
        /// </summary>
        private void GetProcessList(HttpContext context)
        {
            var sSort = context.Request["sort"];
            // The sort value goes straight into SQL, so only letters, digits and underscores are
            // accepted; anything else falls back to the default order.
            var sOrderString = sSort == null || !Regex.IsMatch(sSort, "^[A-Za-z0-9_]+$") ? "R.F_ORDER, R.F_PROCESS_NAME" : "R." + sSort;
            var sDirection = context.Request["dir"] == null ? "ASC" : context.Request["dir"];
            // Any direction other than ASC or DESC in any letter case becomes ASC.
            if (!string.Equals(sDirection, "ASC", StringComparison.OrdinalIgnoreCase) && !string.Equals(sDirection, "DESC", StringComparison.OrdinalIgnoreCase))
            {
                sDirection = "ASC";
            }

            int type = int.Parse(context.Request["type"]); //0: 具体目录下的流程
            var sSql = "";
            DataSet ds = null;
            // Only type 0 runs a query: processes in catalog classID, with the name taken from the
            // caller's language column and F_ORDER fixed at 1.
            if (type == 0)
            {
                var classID = context.Request["classID"];
                sSql = string.Format(@"
SELECT R.* 
FROM (SELECT P.*, P.F_PROCESS_NAME_{2} AS F_PROCESS_NAME, 1 AS F_ORDER FROM T_WF_PROCESS P WHERE P.F_CATALOG_ID=:F_CATALOG_ID) R
ORDER BY {0} {1}", sOrderString, sDirection, GetLanguageSuffix(context));
                ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_CATALOG_ID", classID, DbType.AnsiString));
            }
            new Service.XmlResult(ds).Output(context);
        }

        /// <summary>
        /// For the process with the given id, walks up its catalog chain and returns the "/"-joined
        /// catalog ID and name paths plus the root catalog's name.
        /// </summary>
        private void GetProcessInfo(HttpContext context)
        {
            var id = context.Request["id"];
            var sSql = "SELECT C.* FROM T_WF_PROCESS P, T_WF_PCATALOG C WHERE P.F_ID=:F_ID AND P.F_CATALOG_ID=C.F_ID";
            var ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_ID", id, DbType.AnsiString));
            var sClassName = "";
            var sIDList = "";
            var sNameList = "";
            // Each pass puts the current catalog in front: for catalogs A/B/C with the process in
            // C, the paths become "C", then "B/C", then "A/B/C", and the loop stops at A, whose
            // F_PID is NULL.
            while (true)
            {
                sIDList = ds.Tables[0].Rows[0]["F_ID"].ToString() + (sIDList == "" ? "" : "/") + sIDList;
                sNameList = ds.Tables[0].Rows[0]["F_NAME"].ToString() + (sNameList == "" ? "" : "/") + sNameList;
                if (ds.Tables[0].Rows[0].IsNull("F_PID"))
                {
                    sClassName = ds.Tables[0].Rows[0]["F_NAME"].ToString();
                    break;
                }
                sSql = "SELECT * FROM T_WF_PCATALOG WHERE F_ID=:F_ID";
                ds = Service.DBAccess.SelectDataSet(sSql, new DataParameter("@F_ID", ds.Tables[0].Rows[0]["F_PID"].ToString(), DbType.AnsiString));
            }
            // By now ds holds the root catalog row, so that row is returned with the three path
            // elements.
            var xr = new Service.XmlResult(ds);
            xr.xmlDoc.DocumentElement.AppendChild(xr.NewElement("classFullID", sIDList));
            xr.xmlDoc.DocumentElement.AppendChild(xr.NewElement("classFullName", sNameList));
            xr.xmlDoc.DocumentElement.AppendChild(xr.NewElement("className", sClassName));
            xr.Output(context);
        }
        #endregion
    }
}
