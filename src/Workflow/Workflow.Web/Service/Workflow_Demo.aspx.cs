/*
 * Demo page with two paths. On load with SendMessage=1 and a same-host Referer, it finds
 * valrelio.config four directory levels above the application base and builds a database
 * connection string from the config's default data source. It then sends the posted Message from
 * the session user to the posted UserID and writes back the result, or logs and writes what was
 * missing. Button1_Click instead posts a form-encoded request to a configured service through
 * InvokeWebService. It reads the XML reply through a DataSet and shows the translation in Label1.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Xml;
using System.Text;
using System.Net;
using System.Data;


using VALRELIO.Runtime.Common.Logging;
using VALRELIO.IM.Message;
using VALRELIO.Runtime.Common.Context;

namespace VALRELIO.Workflow.Web.Workflow
{
    public partial class Workflow_Demo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //异地发送消息的WebService。
            if (Request["SendMessage"] == "1" && Request.UrlReferrer != null && Request.UrlReferrer.Authority == Request.Url.Authority)
            {
                // The Referer test compares host and port only, so any page on this same host can
                // trigger the send.
                string sPath = AppDomain.CurrentDomain.BaseDirectory;
                // Each cut drops everything from the last separator on. A base directory of
                // C:\a\b\c\d\Web\ becomes C:\a\b\c\d\Web, then C:\a\b\c\d, then C:\a\b\c. The last
                // line yields C:\a\b\valrelio.config. A cut with no separator left throws, because
                // Substring gets length -1.
                sPath = sPath.Substring(0, sPath.LastIndexOf(Path.DirectorySeparatorChar));
                sPath = sPath.Substring(0, sPath.LastIndexOf(Path.DirectorySeparatorChar));
                sPath = sPath.Substring(0, sPath.LastIndexOf(Path.DirectorySeparatorChar));
                sPath = Path.Combine(sPath.Substring(0, sPath.LastIndexOf(Path.DirectorySeparatorChar)), "valrelio.config");

                if (File.Exists(sPath))
                {
                    XmlDocument xmldoc = new XmlDocument();

                    xmldoc.Load(sPath);

                    XmlNode root = xmldoc.DocumentElement;
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmldoc.NameTable);

                    // XPath needs a prefix to match elements in the root's namespace, so that URI
                    // is registered as "ns" and used in every query below.
                    nsmgr.AddNamespace("ns", root.NamespaceURI);

                    //读取第一个数据源
                    XmlNode dataSourceNode = xmldoc.SelectSingleNode("/ns:application/ns:ds/ns:dataSources/ns:dataSource[@name='default']", nsmgr);

                    if (dataSourceNode != null)
                    {
                        // Data Source, Initial Catalog and User ID must exist or InnerText throws
                        // NullReferenceException. A missing Password becomes an empty value.
                        string sConnectString = string.Format("Persist Security Info=True;Data Source={0};Initial Catalog={1};User ID={2};Password={3}",
                                                dataSourceNode.SelectSingleNode("ns:properties/ns:property[@name='Data Source']", nsmgr).InnerText,
                                                dataSourceNode.SelectSingleNode("ns:properties/ns:property[@name='Initial Catalog']", nsmgr).InnerText,
                                                dataSourceNode.SelectSingleNode("ns:properties/ns:property[@name='User ID']", nsmgr).InnerText,
                                                dataSourceNode.SelectSingleNode("ns:properties/ns:property[@name='Password']", nsmgr) == null ? "" : dataSourceNode.SelectSingleNode("ns:properties/ns:property[@name='Password']", nsmgr).InnerText
                                                );

                        //发送消息
                        XmlNode nodePlatID = xmldoc.SelectSingleNode("/ns:application/ns:system/ns:appSettings/ns:appSetting[@name='PlatID']", nsmgr);
                        if (nodePlatID != null)
                        {
                            // PlatID must be an integer or int.Parse throws FormatException. It
                            // serves as the platform of both the sender and the receiver.
                            int iPlatID = int.Parse(nodePlatID.InnerText);

                            IM_UserUUID SenderUUID = new IM_UserUUID();
                            SenderUUID.nPlatID = iPlatID;
                            // The sender is the user in the current session context, so the
                            // session must hold a numeric UserID.
                            SenderUUID.nUserID = int.Parse(VALRELIO.Runtime.Common.Context.DataContextManager.SessionContext.UserID);

                            IM_MsgRecerverList ReceiverList = new IM_MsgRecerverList();
                            // A missing UserID parameter makes int.Parse throw
                            // ArgumentNullException.
                            int iReceiveUserID = int.Parse(Request["UserID"]);
                            ReceiverList.AddReceiver(iPlatID, iReceiveUserID);

                            string MessageContent = Request["Message"];

                            AppMessageProxy Proxy = new AppMessageProxy();

                            SendMessageResult Result = Proxy.SendMessageByUserID_Runtime(SenderUUID, ReceiverList, MessageContent, "WorkFlow", 10, false, false, sConnectString,true);

                            // Response.End stops the page, so only the result text is sent and the
                            // page markup never renders.
                            Response.Write(Result.ToString());
                            Response.End();
                            return;
                        }
                        else
                        {
                            // Each failure branch logs the same text it writes to the response, so
                            // the caller sees which part of the config was missing.
                            IGTPLog _log = VALRELIOLogManager.GetLogger(this.GetType());

                            _log.WriteExceptionLog(new Exception("Not found /ns:application/ns:system/ns:appSettings/ns:appSetting[@name='PlatID'] in file " + sPath));

                            Response.Write("Not found /ns:application/ns:system/ns:appSettings/ns:appSetting[@name='PlatID'] in file " + sPath);
                            Response.End();
                            return;
                        }
                    }
                    else
                    {
                        IGTPLog _log = VALRELIOLogManager.GetLogger(this.GetType());

                        _log.WriteExceptionLog(new Exception("Not found /ns:application/ns:ds/ns:dataSources/ns:dataSource[@name='default'] in file " + sPath));

                        Response.Write("Not found /ns:application/ns:ds/ns:dataSources/ns:dataSource[@name='default'] in file " + sPath);
                        Response.End();
                        return;
                    }
                }
                else
                {
                    IGTPLog _log = VALRELIOLogManager.GetLogger(this.GetType());

                    _log.WriteExceptionLog(new Exception(sPath + " Not Exists."));

                    Response.Write(sPath + " Not Exists.");
                    Response.End();
                    return;
                }
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string hostUrl = System.Configuration.ConfigurationManager.AppSettings["EnglishChineseServiceUrl"];
            string methodName = "Translator";

            //如果hstb有两项，则以上两参数，需写成--->Hashtable hstb=new Hashtable(){{x,x},{x,x}};
            //如果hstb只有一项，则以上两参数，可写成--->Hashtable hstb=new Hashtable();hstb.Add(x,x);
            Hashtable hstb = new Hashtable();//如果无参数，此参数不能为null.
            // TextBox1 supplies the parameter name and TextBox2 its value. The single pair becomes
            // one name=value field in the POST body.
            hstb.Add(TextBox1.Text, TextBox2.Text);

            // With hostUrl X, this posts to X/Translator. A failure status or non-XML reply throws
            // out of the handler.
            XmlDocument xmldoc = InvokeWebService(hostUrl, methodName, hstb);

            DataSet tbs = new DataSet();

            StringReader sr = new StringReader(xmldoc.OuterXml);

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = System.Xml.ConformanceLevel.Auto;
            // ConformanceLevel.Auto lets the reader accept the serialized reply whatever its
            // conformance level. DataSet.ReadXml turns repeated elements into tables, such as
            // Trans.
            tbs.ReadXml(System.Xml.XmlReader.Create(sr, settings));

            // 翻译省市，太长了也就省市不写了，只有Trans
            DataTable dtb = tbs.Tables["Trans"];
            // A reply without a Trans table, or with an empty one, shows the fixed error text
            // instead.
            if (dtb != null && dtb.Rows.Count > 0)
            {
                Label1.Text = dtb.Rows[0]["Translation"].ToString();
            }
            else
            {
                Label1.Text = "翻译出错";
            }
        }

        /// <summary>
        /// 调用WebService
        /// </summary>
        /// <param name="url">例如http://host.example/Service/WebService1.asmx </param>
        /// <param name="methodname">调用的方法 例如：helloworld</param>
        /// <param name="args">参数 </param>
        public static XmlDocument InvokeWebService(string url, string methodname, Hashtable args)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "/" + methodname);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // Default credentials send the identity the process runs under, for servers that ask
            // for Windows authentication.
            request.Credentials = CredentialCache.DefaultCredentials;
            // Timeout is in milliseconds, so the request fails after 10 seconds.
            request.Timeout = 10000;
            StringBuilder paras = new StringBuilder();
            //组织参数 
            foreach (string key in args.Keys)
            {
                // Pairs are joined with &, so {a:1, b:"x y"} gives a=1&b=x+y. Hashtable order is
                // not fixed, so pairs may appear in any order.
                if (paras.Length > 0)
                {
                    paras.Append("&");
                }
                // A null value throws NullReferenceException from ToString.
                paras.Append(HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(args[key].ToString()));
            }
            //写请求 
            byte[] data = Encoding.UTF8.GetBytes(paras.ToString());
            // ContentLength counts UTF-8 bytes, not characters, and must be set before the request
            // stream is opened.
            request.ContentLength = data.Length;
            Stream reqStream = request.GetRequestStream();
            reqStream.Write(data, 0, data.Length);
            reqStream.Close();
            //提交请求并获取响应结果
            HttpWebResponse wbResp = (HttpWebResponse)request.GetResponse();
            Stream respStream = wbResp.GetResponseStream();
            StreamReader sr = new StreamReader(respStream, Encoding.UTF8);
            string strResp = sr.ReadToEnd();
            sr.Close();
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch DTDs or other external resources named in
            // the reply.
            doc.XmlResolver = null;
            doc.LoadXml(strResp);

            return doc;
        }
    }
}
