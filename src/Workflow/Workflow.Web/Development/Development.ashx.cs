/*
 * Serves a development and test harness from one HTTP handler. ProcessRequest dispatches on the
 * Function request value to private methods that log a user in or out, switch the biz.config data
 * source, and record the chosen language, dev config, user and module in Development.xml. Other
 * methods drive workflow tests by picking participants, starting a process, running SQL and
 * asserting data. Configuration switching works on files two directory levels above the handler,
 * copying Biz/biz.<name>.config over Biz/biz.config; a response of IISRESET means biz.config was
 * overwritten. Methods that read SessionContext.Current depend on a session set up by Login's
 * SessionContext.Initial call, and results come back as plain text or as a small XML document with
 * a Result root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Identification;
using VALRELIO.Workflow.Biz;
using VALRELIO.Workflow.Processes.Services;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Org.Structures;
using VALRELIO.Workflow.Orgs;
using VALRELIO.Lang;
using System.Xml;
using System.IO;
using System.Data;
using VALRELIO.Runtime.Core;
namespace VALRELIO.Development.Web
{
    /// <summary>
    /// IsReusable is false, so ASP.NET creates a new instance per request and the public sGlobalSQL
    /// field lives for one request only; IRequiresSessionState gives the handler read-write session
    /// state.
    /// </summary>
    public class Development1 : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Set by GetWorkflowParticipator to the last per-participant user query it ran; nothing
        /// else in this class reads it.
        /// </summary>
        public string sGlobalSQL;

        /// <summary>
        /// Doubles each single quote so a value can sit between quotes in a SQL literal, e.g. it's
        /// becomes it''s; null stays null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Records the login choices in Development.xml next to the handler and returns true when
        /// biz.config was replaced. It moves the selected="1" markers for language, dev config and
        /// user to the values passed in, and adds a user element under the chosen devConfig if the
        /// code is new. It copies the dev config file when the previously selected devConfig
        /// differs, and saves the XML only when a marker actually moved or a user was added.
        /// </summary>
        private bool saveLoginInfo(HttpContext context, string devConfig, int iLanguage, string sUserCode, string sUserName)
        {
            string devPath = context.Server.MapPath(".");
            // Two LastIndexOf cuts climb two directories, so a handler folder of
            // C:\site\Workflow\Development becomes C:\site, where the Biz folder is looked for.
            devPath = devPath.Substring(0, devPath.LastIndexOf(Path.DirectorySeparatorChar));
            devPath = devPath.Substring(0, devPath.LastIndexOf(Path.DirectorySeparatorChar));

            // Path.GetFileName keeps only the last segment of the trimmed name, so " dev1 " maps
            // to Biz/biz.dev1.config.
            string sConfigPath = Path.Combine(devPath, "Biz", string.Format("biz.{0}.config", Path.GetFileName(devConfig.Trim())));
            string sBizConfigXml = Path.Combine(devPath, "Biz", "biz.config");

            bool bXmlDocChanged = false; //XML文档是否改变

            string filename = Path.Combine(context.Server.MapPath("."), "Development.xml");
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);

            XmlNodeList langs = doc.DocumentElement.SelectNodes("/config/languages/language");
            // A language counts as changed when its selected marker disagrees with the requested
            // code. Every marker is then dropped, and only the language whose value equals
            // iLanguage gets selected="1"; if none matches, none stays selected.
            for (int i = 0; i < langs.Count; i++)
            {
                XmlElement lang = (XmlElement)langs[i];

                if (lang.GetAttribute("selected") == "1" && lang.GetAttribute("value") != iLanguage.ToString())
                {
                    bXmlDocChanged = true;
                }
                else if (lang.GetAttribute("selected") != "1" && lang.GetAttribute("value") == iLanguage.ToString())
                {
                    bXmlDocChanged = true;
                }

                lang.RemoveAttribute("selected");

                if (lang.GetAttribute("value") == iLanguage.ToString())
                {
                    lang.SetAttribute("selected", "1");
                }
            }

            XmlNodeList devConfigs = doc.DocumentElement.SelectNodes("/config/devConfigs/devConfig");
            // Starts true and turns false only when an element is both already selected and equal
            // to devConfig, so a devConfig value absent from the file also counts as different and
            // triggers the copy.
            bool bIsDiffDevConfig = true;
            for (int i = 0; i < devConfigs.Count; i++)
            {
                XmlElement devConfigItem = (XmlElement)devConfigs[i];

                if (devConfigItem.GetAttribute("selected") == "1" && devConfigItem.GetAttribute("value") == devConfig)
                {
                    bIsDiffDevConfig = false;
                }

                if (devConfigItem.GetAttribute("selected") == "1" && devConfigItem.GetAttribute("value") != devConfig)
                {
                    bXmlDocChanged = true;
                }
                else if (devConfigItem.GetAttribute("selected") != "1" && devConfigItem.GetAttribute("value") == devConfig)
                {
                    bXmlDocChanged = true;
                }

                devConfigItem.RemoveAttribute("selected");
                if (devConfigItem.GetAttribute("value") == devConfig)
                {
                    devConfigItem.SetAttribute("selected", "1");

                    // Within the chosen devConfig, user codes compare case-insensitively through
                    // ToUpper. The matching user becomes selected; when none matches, bAdd stays
                    // true and a new user element with name and code is appended and selected.
                    bool bAdd = true;
                    XmlNodeList users = devConfigItem.SelectNodes("user");
                    for (int j = 0; j < users.Count; j++)
                    {
                        XmlElement user = (XmlElement)users[j];
                        if (user.GetAttribute("selected") == "1" && user.GetAttribute("value").ToUpper() != sUserCode.ToUpper())
                        {
                            bXmlDocChanged = true;
                        }
                        else if (user.GetAttribute("selected") != "1" && user.GetAttribute("value").ToUpper() == sUserCode.ToUpper())
                        {
                            bXmlDocChanged = true;
                        }

                        user.RemoveAttribute("selected");
                        if (user.GetAttribute("value").ToUpper() == sUserCode.ToUpper())
                        {
                            bAdd = false;
                            user.SetAttribute("selected", "1");
                        }
                    }

                    if (bAdd)
                    {
                        bXmlDocChanged = true;
                        XmlElement user = doc.CreateElement("user");
                        user.SetAttribute("name", sUserName);
                        user.SetAttribute("value", sUserCode);
                        user.SetAttribute("selected", "1");
                        devConfigItem.AppendChild(user);
                    }
                }
            }

            // File.Copy overwrites biz.config and throws if the source file is missing. Because it
            // runs before Save, such a failure leaves the XML changes unwritten, and Login's catch
            // reports the error.
            if (bIsDiffDevConfig)
            {
                File.Copy(sConfigPath, sBizConfigXml, true);
            }

            if (bXmlDocChanged)
            {
                doc.Save(filename);
            }

            return bIsDiffDevConfig;
        }

        /// <summary>
        /// Dispatches on the Function request value; a missing or unrecognised value writes
        /// nothing. text/plain is the default, and the XML-producing methods replace it before
        /// writing.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";

            switch (context.Request["Function"])
            {
                case "ChangeDevConfig":
                    this.ChangeDevConfig(context);
                    break;
                case "RuntimeReady":
                    this.RuntimeReady(context);
                    break;

                case "Login":
                    this.Login(context);
                    break;

                case "Logout":
                    this.Logout(context);
                    break;

                case "ChangeModule":
                    this.ChangeModule(context);
                    break;

                case "AssertData":
                    this.AssertData(context);
                    break;

                case "GetUserLinkID":
                    this.GetUserLinkID(context);
                    break;

                case "ExecSQL":
                    this.ExecSQL(context);
                    break;

                case "GetUserName":
                    this.GetUserName(context);
                    break;

                case "GetWorkflowParticipator":
                    this.GetWorkflowParticipator(context);
                    break;

                case "StartProcess":
                    this.StartProcess(context);
                    break;

                case "GetLoginUserInfo":
                    this.GetLoginUserInfo(context);
                    break;
            }
        }

        /// <summary>
        /// False makes ASP.NET create a fresh handler for every request instead of pooling one.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Switches the default data source to the named dev config. A missing source file writes
        /// FileNotFound|path, and a missing biz.config gets the source copied in silently.
        /// Otherwise the default dataSource in both files is compared, and the file is copied with
        /// an IISRESET response only when they differ. Unlike saveLoginInfo, this does not touch
        /// Development.xml.
        /// </summary>
        private void ChangeDevConfig(HttpContext context)
        {
            string devConfig = context.Request["devConfig"];

            string sDevPath = context.Server.MapPath(".");
            sDevPath = sDevPath.Substring(0, sDevPath.LastIndexOf(Path.DirectorySeparatorChar));
            sDevPath = sDevPath.Substring(0, sDevPath.LastIndexOf(Path.DirectorySeparatorChar));

            string sConfigPath = Path.Combine(sDevPath, "Biz", string.Format("biz.{0}.config", Path.GetFileName(devConfig.Trim())));
            string sBizConfigXml = Path.Combine(sDevPath, "Biz", "biz.config");

            if (File.Exists(sConfigPath))
            {
                if (File.Exists(sBizConfigXml))
                {
                    XmlDocument docSource = new XmlDocument();
                    docSource.Load(sConfigPath);
                    XmlNode nodeDocSource = docSource.DocumentElement;
                    XmlNamespaceManager nsmgrDocSource = new XmlNamespaceManager(docSource.NameTable);
                    // The root's namespace is bound to the prefix ns so XPath can address the
                    // namespaced elements; each document gets its own manager built on its own
                    // name table.
                    nsmgrDocSource.AddNamespace("ns", nodeDocSource.NamespaceURI);

                    XmlDocument docDest = new XmlDocument();
                    docDest.Load(sBizConfigXml);
                    XmlNode nodeDocDest = docDest.DocumentElement;
                    XmlNamespaceManager nsmgrDocDest = new XmlNamespaceManager(docDest.NameTable);
                    nsmgrDocDest.AddNamespace("ns", nodeDocDest.NamespaceURI);

                    // The source must define a dataSource named default, and the destination must
                    // have a dataSources container. Otherwise the matching NotFound message with
                    // that file's path is written and nothing is copied.
                    XmlNode source = docSource.SelectSingleNode("/ns:application/ns:ds/ns:dataSources/ns:dataSource[@name='default']", nsmgrDocSource);

                    if (source == null)
                    {
                        context.Response.Write(string.Format("ConfigNotFound|{0}", sConfigPath));
                        return;
                    }

                    XmlNode dest = docDest.SelectSingleNode("/ns:application/ns:ds/ns:dataSources", nsmgrDocDest);

                    if (dest == null)
                    {
                        context.Response.Write(string.Format("ConfigsNotFound|{0}", sBizConfigXml));
                        return;
                    }

                    // With no existing default dataSource in biz.config, the else branch treats
                    // the files as different.
                    XmlNode prevDefaultNode = docDest.SelectSingleNode("/ns:application/ns:ds/ns:dataSources/ns:dataSource[@name='default']", nsmgrDocDest);
                    bool bIsNotEqual = false;
                    if (prevDefaultNode != null)
                    {
                        // The defaults differ when providerName or databaseType text differs, or
                        // when the property counts differ. They also differ when any of Data
                        // Source, Initial Catalog, User ID or Password is present in one file only
                        // or has different text. Other properties count only toward the property
                        // total. Both nodes must have providerName and databaseType children,
                        // since their InnerText is read directly.
                        if (source.SelectSingleNode("ns:providerName", nsmgrDocSource).InnerText != prevDefaultNode.SelectSingleNode("ns:providerName", nsmgrDocDest).InnerText
                            || source.SelectSingleNode("ns:databaseType", nsmgrDocSource).InnerText != prevDefaultNode.SelectSingleNode("ns:databaseType", nsmgrDocDest).InnerText
                            || source.SelectNodes("ns:properties/ns:property", nsmgrDocSource).Count != prevDefaultNode.SelectNodes("ns:properties/ns:property", nsmgrDocDest).Count
                            || ((source.SelectSingleNode("ns:properties/ns:property[@name='Data Source']", nsmgrDocSource) == null && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Data Source']", nsmgrDocDest) != null)
                            || source.SelectSingleNode("ns:properties/ns:property[@name='Data Source']", nsmgrDocSource) != null && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Data Source']", nsmgrDocDest) == null)
                            || source.SelectSingleNode("ns:properties/ns:property[@name='Data Source']", nsmgrDocSource) != null
                            && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Data Source']", nsmgrDocDest) != null
                            && source.SelectSingleNode("ns:properties/ns:property[@name='Data Source']", nsmgrDocSource).InnerText != prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Data Source']", nsmgrDocDest).InnerText
                            || ((source.SelectSingleNode("ns:properties/ns:property[@name='Initial Catalog']", nsmgrDocSource) == null && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Initial Catalog']", nsmgrDocDest) != null)
                            || source.SelectSingleNode("ns:properties/ns:property[@name='Initial Catalog']", nsmgrDocSource) != null && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Initial Catalog']", nsmgrDocDest) == null)
                            || source.SelectSingleNode("ns:properties/ns:property[@name='Initial Catalog']", nsmgrDocSource) != null
                            && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Initial Catalog']", nsmgrDocDest) != null
                            && source.SelectSingleNode("ns:properties/ns:property[@name='Initial Catalog']", nsmgrDocSource).InnerText != prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Initial Catalog']", nsmgrDocDest).InnerText
                            || ((source.SelectSingleNode("ns:properties/ns:property[@name='User ID']", nsmgrDocSource) == null && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='User ID']", nsmgrDocDest) != null)
                            || source.SelectSingleNode("ns:properties/ns:property[@name='User ID']", nsmgrDocSource) != null && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='User ID']", nsmgrDocDest) == null)
                            || source.SelectSingleNode("ns:properties/ns:property[@name='User ID']", nsmgrDocSource) != null
                            && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='User ID']", nsmgrDocDest) != null
                            && source.SelectSingleNode("ns:properties/ns:property[@name='User ID']", nsmgrDocSource).InnerText != prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='User ID']", nsmgrDocDest).InnerText
                            || ((source.SelectSingleNode("ns:properties/ns:property[@name='Password']", nsmgrDocSource) == null && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Password']", nsmgrDocDest) != null)
                            || source.SelectSingleNode("ns:properties/ns:property[@name='Password']", nsmgrDocSource) != null && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Password']", nsmgrDocDest) == null)
                            || source.SelectSingleNode("ns:properties/ns:property[@name='Password']", nsmgrDocSource) != null
                            && prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Password']", nsmgrDocDest) != null
                            && source.SelectSingleNode("ns:properties/ns:property[@name='Password']", nsmgrDocSource).InnerText != prevDefaultNode.SelectSingleNode("ns:properties/ns:property[@name='Password']", nsmgrDocDest).InnerText)
                            bIsNotEqual = true;
                        if (bIsNotEqual)
                            dest.RemoveChild(prevDefaultNode);

                    }
                    else
                        bIsNotEqual = true;

                    // The whole source file replaces biz.config, not just the dataSource node, and
                    // the IISRESET text marks that this happened.
                    if (bIsNotEqual)
                    {
                        File.Copy(sConfigPath, sBizConfigXml, true);

                        context.Response.Write("IISRESET");
                    }
                }
                else
                {
                    // With no biz.config yet, the source is copied without any response text.
                    File.Copy(sConfigPath, sBizConfigXml, true);
                }
            }
            else
            {
                context.Response.Write(string.Format("FileNotFound|{0}", sConfigPath));
            }
        }

        /// <summary>
        /// Writes the literal text true or false from RuntimeManager.IsStarted.
        /// </summary>
        private void RuntimeReady(HttpContext context)
        {
            context.Response.Write(RuntimeManager.IsStarted ? "true" : "false");
        }

        /// <summary>
        /// Signs in by user code alone. It looks up F_USER_ID and F_NAME on the default connection,
        /// issues a non-persistent forms-authentication cookie, and initialises the session with a
        /// BasicUserToken carrying code, name, ID and language. When devConfig is supplied, it also
        /// calls saveLoginInfo and writes IISRESET if biz.config was replaced, otherwise an empty
        /// body. Exceptions such as a non-numeric language or an unknown code (Rows[0] on an empty
        /// table) are caught, and their message and stack trace are written as the response.
        /// </summary>
        private void Login(HttpContext context)
        {
            try
            {
                string userCode = context.Request["userCode"];
                int languageCode = int.Parse(context.Request["language"]);

                if (context.Request["devConfig"] != null)
                {
                    string devConfig = context.Request["devConfig"];

                    string sql = string.Format("SELECT F_USER_ID, F_NAME from T_ORG_USER WHERE F_CODE='{0}'", EscapeSqlText(userCode));
                    DataSet ds = GSqlDataAccess.SelectDataSet("default", sql);

                    System.Web.Security.FormsAuthentication.SetAuthCookie(userCode, false);
                    BasicUserToken basicUserToken = new BasicUserToken();
                    basicUserToken.UserCode = userCode;
                    basicUserToken.UserName = ds.Tables[0].Rows[0]["F_NAME"].ToString();
                    basicUserToken.UserID = ds.Tables[0].Rows[0]["F_USER_ID"].ToString();

                    basicUserToken.LangID = languageCode;
                    SessionContext.Initial(basicUserToken);

                    bool bIsDiffDevConfig = this.saveLoginInfo(context, devConfig, languageCode, userCode, ds.Tables[0].Rows[0]["F_NAME"].ToString());

                    context.Response.Write(bIsDiffDevConfig ? "IISRESET" : "");
                }
                else
                {
                    string sql = string.Format("SELECT F_USER_ID, F_NAME from T_ORG_USER WHERE F_CODE='{0}'", EscapeSqlText(userCode));
                    DataSet ds = GSqlDataAccess.SelectDataSet("default", sql);

                    System.Web.Security.FormsAuthentication.SetAuthCookie(userCode, false);
                    BasicUserToken basicUserToken = new BasicUserToken();
                    basicUserToken.UserCode = userCode;
                    basicUserToken.UserName = ds.Tables[0].Rows[0]["F_NAME"].ToString();
                    basicUserToken.UserID = ds.Tables[0].Rows[0]["F_USER_ID"].ToString();

                    basicUserToken.LangID = languageCode;
                    SessionContext.Initial(basicUserToken);

                }
            }
            catch (Exception ex)
            {
                context.Response.Write(ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Signs out the current session context and writes nothing back; if SessionContext.Current
        /// is null, the call throws.
        /// </summary>
        private void Logout(HttpContext context)
        {
            SessionContext.Current.SignOut();
        }

        /// <summary>
        /// Stores moduleCode on the first devConfig element marked selected, and saves
        /// Development.xml only if the value changed; with no selected devConfig, nothing is
        /// written.
        /// </summary>
        private void ChangeModule(HttpContext context)
        {
            string moduleCode = context.Request["moduleCode"];

            string filename = Path.Combine(context.Server.MapPath("."), "Development.xml");
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);

            bool bIsChanged = false;
            XmlNodeList devConfigs = doc.DocumentElement.SelectNodes("/config/devConfigs/devConfig");
            for (int i = 0; i < devConfigs.Count; i++)
            {
                XmlElement devConfigItem = (XmlElement)devConfigs[i];
                if (devConfigItem.GetAttribute("selected") == "1")
                {
                    bIsChanged = devConfigItem.GetAttribute("moduleCode") != moduleCode;
                    devConfigItem.SetAttribute("moduleCode", moduleCode);
                    break;
                }
            }

            if (bIsChanged)
                doc.Save(filename);
        }

        /// <summary>
        /// Maps each test-case participant to a live user. The count of active users (F_STATE=0)
        /// plus one is the exclusive bound for Random.Next, and zero is rejected, so each pick is
        /// an offset from 1 to the count. For example, 5 active users give iUserCount 6 and picks
        /// in 1..5, and after 5 distinct picks the next non-fixed participant throws the shortage
        /// exception. The response is a Result document of participator elements with origUserCode
        /// and destUserCode.
        /// </summary>
        private void GetWorkflowParticipator(HttpContext context)
        {
            string sql = "SELECT Count(1) AS F_COUNT FROM T_ORG_USER WHERE F_STATE=0";
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);

            int iUserCount = int.Parse(ds.Tables[0].Rows[0]["F_COUNT"].ToString()) + 1;

            // testCaseFileName is taken relative to the handler's directory; setting XmlResolver
            // to null stops the loader from resolving external resources such as a DTD.
            string testCaseFileName = Path.Combine(context.Server.MapPath("."), context.Request["testCaseFileName"]);

            XmlDocument docTestCases = new XmlDocument();
            docTestCases.XmlResolver = null;
            docTestCases.Load(testCaseFileName);

            XmlDocument docParticipator = new XmlDocument();
            XmlDeclaration definition = docParticipator.CreateXmlDeclaration("1.0", "utf-8", null);
            docParticipator.AppendChild(definition);
            docParticipator.AppendChild(docParticipator.CreateElement("Result"));

            XmlElement node = docParticipator.DocumentElement;

            XmlNodeList userInfoList = docTestCases.DocumentElement.SelectNodes("//userInfo");
            List<int> userIDList = new List<int>();
            if (userInfoList.Count > 0)
            {
                for (int i = 0; i < userInfoList.Count; i++)
                {
                    // userInfo elements carrying a dept attribute are skipped; every other one
                    // must have a userCode attribute, since its Value is read directly.
                    if (userInfoList[i].Attributes["dept"] == null)
                    {
                        XmlElement userNode = docParticipator.CreateElement("participator");
                        userNode.SetAttribute("origUserCode", userInfoList[i].Attributes["userCode"].Value);

                        // fix="1" keeps the original user code, and anything else draws a distinct
                        // random active user. The count check before drawing keeps the retry loop
                        // below from spinning forever once every offset is taken.
                        if (userInfoList[i].Attributes["fix"] == null || userInfoList[i].Attributes["fix"].Value != "1")
                        {
                            if (userIDList.Count >= iUserCount - 1)
                                throw new Exception(string.Format("在用用户只有 {0} 个，不够分给测试用例的参与人。", iUserCount - 1));

                            Random rd = new Random();
                            int row_num = rd.Next(iUserCount);

                            // Repeats until the offset is non-zero and unused, so no two
                            // participants in one response share a user.
                            while (userIDList.Contains(row_num) || row_num == 0)
                            {
                                rd = new Random();
                                row_num = rd.Next(iUserCount);
                            }

                            userIDList.Add(row_num);

                            // The offset counts over active users ordered by F_USER_ID, and the
                            // query text is also kept in sGlobalSQL.
                            sql = string.Format("SELECT TOP 1 OFFSET {0} F_CODE FROM T_ORG_USER WHERE F_STATE=0 ORDER BY F_USER_ID", row_num);
                            this.sGlobalSQL = sql;
                            ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);

                            userNode.SetAttribute("destUserCode", ds.Tables[0].Rows[0]["F_CODE"].ToString());
                        }
                        else
                        {
                            userNode.SetAttribute("destUserCode", userInfoList[i].Attributes["userCode"].Value);
                        }

                        node.AppendChild(userNode);
                    }
                }
            }

            context.Response.ContentType = "text/xml;charset=utf-8";
            docParticipator.Save(context.Response.OutputStream);
            context.Response.OutputStream.Flush();
            return;
        }

        /// <summary>
        /// Starts a workflow instance for testing. It picks a random New row from T_VR_MPC as
        /// business data and marks the requested process and version as Deployed on the workflow
        /// connection. It then starts the process with that business ID and returns the largest
        /// F_FLOW_ID in T_WF_TASK as flowID, with the business ID as dataID. There is no catch, so
        /// no New rows or a missing or non-numeric version ends the request with an exception.
        /// </summary>
        private void StartProcess(HttpContext context)
        {
            string sql = "SELECT Count(1) AS F_COUNT FROM T_VR_MPC WHERE F_STATE='New'";
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);
            if (ds.Tables[0].Rows[0]["F_COUNT"].ToString() == "0")
                throw new Exception("T_VR_MPC 中没有状态为 New 的业务数据。");

            Random rd = new Random();
            // Next(count + 1) yields 0..count and zero is redrawn, so with 3 New rows the offset
            // is 1, 2 or 3.
            int row_num = rd.Next(int.Parse(ds.Tables[0].Rows[0]["F_COUNT"].ToString()) + 1);

            while (row_num == 0)
            {
                rd = new Random();
                row_num = rd.Next(int.Parse(ds.Tables[0].Rows[0]["F_COUNT"].ToString()) + 1);
            }

            sql = string.Format("SELECT TOP 1 OFFSET {0} F_ID FROM T_VR_MPC WHERE F_STATE='New'", row_num);
            ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);

            string businessId = ds.Tables[0].Rows[0]["F_ID"].ToString();
            string processCode = context.Request["process"];
            int processVersionCode = int.Parse(context.Request["version"]);
            // A missing name becomes an empty string; process and version get no such default.
            string processName = context.Request["name"] == null? "" : context.Request["name"];

            sql = string.Format("UPDATE T_WF_PROCESS SET F_STATUS='Deployed' WHERE F_PROCESS_CODE='{0}'", EscapeSqlText(processCode));
            GSqlDataAccess.ExecuteNonQuery("valrelio_workflow", sql);

            sql = string.Format("UPDATE T_WF_PROCESS_VERSION SET F_STATUS='Deployed' WHERE F_PROCESS_CODE='{0}' AND F_PROCESS_VER='{1}'", EscapeSqlText(processCode), processVersionCode);
            GSqlDataAccess.ExecuteNonQuery("valrelio_workflow", sql);

            ServiceUtils.StartProcess(processCode, processVersionCode, processName, businessId);

            // flowID is read after the start as the maximum over all tasks, not taken from the
            // start call.
            sql = "SELECT Max(F_FLOW_ID) AS F_FLOW_ID FROM T_WF_TASK";
            ds = GSqlDataAccess.SelectDataSet("valrelio_workflow", sql);

            XmlDocument doc = new XmlDocument();
            XmlDeclaration definition = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(definition);
            doc.AppendChild(doc.CreateElement("Result"));

            XmlElement node = doc.DocumentElement;
            node.SetAttribute("flowID", ds.Tables[0].Rows[0]["F_FLOW_ID"].ToString());
            node.SetAttribute("dataID", businessId);

            context.Response.ContentType = "text/xml;charset=utf-8";
            doc.Save(context.Response.OutputStream);
            context.Response.OutputStream.Flush();
            return;
        }

        /// <summary>
        /// Checks database state for one test step. It loads TestCase/&lt;xmlFileName&gt;, takes
        /// the testItem at the zero-based index, and passes the assertTables element, that item,
        /// the AssertData folder and a substitution table to AssertData.AssertDataContent. An empty
        /// string back means success (assertSuccess 1). Any other text, including the missing-file
        /// message, gives assertSuccess 0 with that text in assertResult.
        /// </summary>
        private void AssertData(HttpContext context)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration definition = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(definition);
            doc.AppendChild(doc.CreateElement("Result"));
            XmlElement node = doc.DocumentElement;

            int result = 1;
            string strResult = "";

            int index = int.Parse(context.Request["index"]);
            string xmlFileName = Path.Combine(context.Server.MapPath("."), "TestCase", context.Request["xmlFileName"]);
            if (File.Exists(xmlFileName))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(xmlFileName);
                XmlElement root = (XmlElement)xmlDoc.SelectSingleNode("//assertTables");
                Hashtable hashTable = new Hashtable();
                // $flowID$ is always added, and $dataID$ only when dataID is present and not -1,
                // so -1 means no data ID for the substitution.
                hashTable.Add("$flowID$", context.Request["flowID"]);

                if (context.Request["dataID"] != null && context.Request["dataID"] != "-1")
                    hashTable.Add("$dataID$", context.Request["dataID"]);

                XmlNodeList testItems = xmlDoc.SelectNodes("//testItem");
                XmlElement testItem = (XmlElement)testItems[index];
                strResult = Development.AssertData.AssertDataContent(root, testItem, Path.Combine(context.Server.MapPath("."), "AssertData"), hashTable);
            }
            else
            {
                strResult = string.Format("文件 {0} 不存在。", xmlFileName);
            }

            if (strResult != "")
                result = 0;
            node.SetAttribute("assertSuccess", result.ToString());
            node.SetAttribute("assertResult", strResult);

            context.Response.ContentType = "text/xml;charset=utf-8";
            doc.Save(context.Response.OutputStream);
            context.Response.OutputStream.Flush();
            return;
        }

        /// <summary>
        /// Builds the user's full link ID. Each "/" in FullDeptId becomes ".D/", followed by ".D/"
        /// or ".P/" depending on whether the first relation's RelType is below 3, then the user ID
        /// and ".S". For example, FullDeptId 1/5, RelType 1 and user 42 give 1.D/5.D/42.S. The user
        /// must exist and have at least one relation, since user and qUser[0] are used directly.
        /// </summary>
        private void GetUserLinkID(HttpContext context)
        {
            string userCode = context.Request["userCode"].Trim().ToUpper();

            UserService userService = new UserService();
            User user = userService.GetUserByCode(userCode);

            IUserRelService userRelService = ServiceFactory.GetService<IUserRelService>();
            QueryUser[] qUser = userRelService.GetQueryUserByUserId(user.UserId);

            string userFullLinkID = user.Dept.FullDeptId.Replace("/", ".D/") + (qUser[0].RelType < 3 ? ".D/" : ".P/") + user.UserId.ToString() + ".S";

            XmlDocument doc = new XmlDocument();
            XmlDeclaration definition = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(definition);
            doc.AppendChild(doc.CreateElement("Result"));

            XmlElement node = doc.DocumentElement;
            node.SetAttribute("userFullLinkID", userFullLinkID);

            context.Response.ContentType = "text/xml;charset=utf-8";
            doc.Save(context.Response.OutputStream);
            context.Response.OutputStream.Flush();
            return;
        }

        /// <summary>
        /// Without a session context it answers 403 and runs nothing. Otherwise it runs the sql
        /// request text as a non-query on the connection named by conName and returns an empty
        /// Result document.
        /// </summary>
        private void ExecSQL(HttpContext context)
        {
            if (SessionContext.Current == null)
            {
                context.Response.StatusCode = 403;
                return;
            }

            string sql = context.Request["sql"];
            GSqlDataAccess.ExecuteNonQuery(context.Request["conName"], sql);

            XmlDocument doc = new XmlDocument();
            XmlDeclaration definition = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(definition);
            doc.AppendChild(doc.CreateElement("Result"));

            context.Response.ContentType = "text/xml;charset=utf-8";
            doc.Save(context.Response.OutputStream);
            context.Response.OutputStream.Flush();
            return;
        }

        /// <summary>
        /// Looks up the display name for userCode on the org connection; an unknown code leaves the
        /// table empty, and Rows[0] throws.
        /// </summary>
        private void GetUserName(HttpContext context)
        {
            string sql = string.Format("SELECT F_NAME FROM T_ORG_USER WHERE F_CODE='{0}'", EscapeSqlText(context.Request["userCode"]));
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);

            XmlDocument doc = new XmlDocument();
            XmlDeclaration definition = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(definition);
            doc.AppendChild(doc.CreateElement("Result"));

            XmlElement node = doc.DocumentElement;
            node.SetAttribute("userName", ds.Tables[0].Rows[0]["F_NAME"].ToString());

            context.Response.ContentType = "text/xml;charset=utf-8";
            doc.Save(context.Response.OutputStream);
            context.Response.OutputStream.Flush();
            return;
        }

        /// <summary>
        /// Returns the session user's display line as plain text. The department comes from the
        /// user's main relation (F_IS_MAIN_REL=1), and its full name has "/" turned into "-", so
        /// Head/Sales shows as Head-Sales. With no main relation or no department row, the
        /// parentheses stay empty.
        /// </summary>
        private void GetLoginUserInfo(HttpContext context)
        {
            // language must parse as an integer even though it only chooses the label text.
            int iLanguageCode = int.Parse(context.Request["language"]);

            string deptName = "";

            string sql = string.Format("SELECT F_DEPT_ID FROM T_ORG_USER_REL WHERE F_USER_ID={0} AND F_IS_MAIN_REL=1", SessionContext.Current.UserID);
            DataSet ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                sql = string.Format("SELECT F_FULL_DEPT_NAME FROM T_ORG_DEPT WHERE F_DEPT_ID={0}", ds.Tables[0].Rows[0]["F_DEPT_ID"].ToString());
                ds = GSqlDataAccess.SelectDataSet("valrelio_org", sql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    deptName = ds.Tables[0].Rows[0]["F_FULL_DEPT_NAME"].ToString().Replace("/", "-");
                }
            }

            string sLoginUserInfo = "";
            // The three codes select English, traditional Chinese or simplified Chinese labels,
            // each prefixed by a full-width space; any other code writes an empty body.
            switch (iLanguageCode)
            {
                case 0x0009:
                    sLoginUserInfo = string.Format("　User Info: {0} ({1})", SessionContext.Current.UserName, deptName);
                    break;
                case 0x0404:
                    sLoginUserInfo = string.Format("　登錄用戶: {0} ({1})", SessionContext.Current.UserName, deptName);
                    break;
                case 0x0804:
                    sLoginUserInfo = string.Format("　登录用户: {0} ({1})", SessionContext.Current.UserName, deptName);
                    break;
            }

            context.Response.Write(sLoginUserInfo);
        }
    }
}
