/*
 * Answers a portal widget's request for a task list with a single JSON reply instead of a rendered
 * page. Page_Load reads the list type and row limit, sets the empty-list title through
 * getInstance, and fetches rows from TaskMessageUIController. It maps each row through
 * createJsonTaskPortal, which also turns the row's HotKey JSON into links. Rows, type tag, more
 * flag, script and style paths and an Ext-style template are packed into a JsonObj, serialized
 * with JSONHelper, and written before Response.End.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VALRELIO.Workflow.TaskMessage.Controllers;
using VALRELIO.Services.Identification.Client;
using VALRELIO.Workflow.TaskMessage.Entities;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Workflow.Tasks.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Workflow.Tasks.Entities;
using VALRELIO.Workflow.Biz.Services;
using VALRELIO.Workflow.Orgs.Services;
using VALRELIO.Workflow.Tasks.Controllers;
using VALRELIO.Workflow.Biz.Entities;
using System.Collections.Generic;
using VALRELIO.Runtime.Common;
using VALRELIO.Workflow.Base;
using VALRELIO.Workflow.Form.Entities;
using VALRELIO.Workflow.Task;
using VALRELIO.Runtime.Serialization.Json;
using Ext.Net;

namespace VALRELIO.Workflow.Web.Workflow
{
    /// <summary>
    /// 任务窗口
    /// </summary>
    public partial class TaskWidget : System.Web.UI.Page
    {
        /// <summary>
        /// Placeholder title for an empty list; getInstance sets it per list type, and it stays
        /// empty for any other type.
        /// </summary>
        string noData_Title = "";
        /// <summary>
        /// Row limit passed to the list query; a t_shownums request value replaces this default of
        /// 25.
        /// </summary>
        int t_shownums = 25;
        bool showHotKey;
        /// <summary>
        /// Raised to 55%, together with title_len 78, when the max request value is 1.
        /// </summary>
        string col_title = "50%";
        string col_hk = "";
        string col_date = "120px";

        int title_len = 38;
        string row_height = "26px";
        bool minipro;

        protected void Page_Load(object sender, EventArgs e)
        {
            
            //接受参数
            string taskId = Request["taskid"] != null ? Request["taskid"].ToString() : "";
            string t_type = (Request["t_type"] != null ? Request["t_type"].ToString() : "todo");

            string shownums = Request["t_shownums"] != null ? Request["t_shownums"].ToString() : "";
            // An empty or missing value keeps 25; a non-numeric one makes int.Parse throw before
            // any output is written.
            if (shownums != "")
                t_shownums = int.Parse(shownums);
            
            bool acceptreadbutton = !(t_type=="proceandhaveread" || t_type=="todoandread");

            string miniproitem = (Request["miniportal"] != null ? Request["miniportal"].ToString() : "");
            string max = (Request["max"] != null ? Request["max"].ToString() : "0");

            if (max == "1")
            {
                col_title = "55%";
                title_len = 78;
            }

            showHotKey = ( t_type == "todo" || t_type == "toread" || t_type == "todoandread");

            // Must run before the placeholder row is built, because it sets noData_Title.
            getInstance(t_type);

            TaskMessageUIController control = new TaskMessageUIController();

            #region jsonTask
            List<JsonTaskPortal> listJsonTask = new List<JsonTaskPortal>();
            // A null or empty result takes the placeholder branch below.
            TaskPortalQuery[] list1 = control.GetTaskListForPortal_SQL(t_type, null, t_shownums);
            bool hasData = false;
            if (list1 != null && list1.Length > 0)
            {
                foreach (var item in list1)
                {
                    listJsonTask.Add(createJsonTaskPortal(item, showHotKey));
                }
                hasData = true;
            }
            else
            {
                // The placeholder's empty TaskID makes the template show its title as plain text
                // and hide the more row, whose test reads Data[0].TaskID.
                listJsonTask.Add(new JsonTaskPortal() { Creater = "", CreateTime = "", Hotkey = "", LimitTime = "", TaskID="", Title = noData_Title + "..." }); 
            }
            #endregion

            #region i18n
            JsonObj listJson = new JsonObj();
            listJson.data = new JsonData();
            listJson.data.Data = listJsonTask;
           // Tag becomes the argument of jumpurl in the more link.
           listJson.data.Tag = t_type;
           listJson.data.NeedMore = acceptreadbutton;
            #region scriptFiles
            listJson.scriptFiles.Add("/Common/I18N/jsResX/VALRELIO.Workflow.Web.zh-CN.js");
            listJson.scriptFiles.Add("/Workflow/js/VALRELIOLibrary.js");
            listJson.scriptFiles.Add("/Workflow/js/Workflow.api.js");
            listJson.scriptFiles.Add("/Workflow/js/Workflow.base.js");
            listJson.scriptFiles.Add("/Workflow/js/Workflow.action.js");
            listJson.scriptFiles.Add("/Workflow/js/Workflow.task.js");
            listJson.scriptFiles.Add("/Workflow/js/Workflow.ux.js");

                listJson.scriptFiles.Add("/Workflow/BizPlugin.js");

            listJson.scriptFiles.Add("/Workflow/js/Workflow.portal.js");

            listJson.cssFiles.Add("/Workflow/js/TaskWidget.css");
            
            #endregion
            listJson.scriptFragment = "";

            // tpl for loops over Data. tpl if gives only rows with a TaskID a doTask link. Hotkey
            // is inserted as the ready HTML from createJsonTaskPortal. Of each row's fields, only
            // Title, TaskID, Hotkey, Creater and CreateTime appear here.
            listJson.template = " <div><table cellpadding='0' cellspacing='0' style='table-layout: fixed; width: 100%; font-size: 9pt;background-color: #FCFCFC; background-image: url(/Workflow/images/taskwidget_bg.png)'>" +
                                     "<tr><td>" +
                                " <table id='tblTodoTasks' cellpadding='0' cellspacing='0' style='table-layout: fixed;width: 100%; font-size: 9pt;'><tbody>" +
                "<tpl for=\"Data\">" +
                " <tr><td class='td_taskwidget ' width='50%'>" +
                 "&nbsp;&nbsp;<img width='6px' height='6px' src='/Workflow/images/tasklist_sjbg.png' alt='{Title}' />" +
                    "<tpl if=\"TaskID!=''\">" +
                     "<a class='g-link'  href='javascript:void(0)' onclick='doTask({TaskID})' style='padding-left:2px;'  title='{Title}'>&nbsp;&nbsp; <font color='#0C68B5'>" +
                    "</tpl>" +
                             "{Title}" +
                         "<tpl if=\"TaskID!=''\">" +
                     "</font></a> </tpl></td>" +
                 //hotkey
                 "<td align='left' class='td_taskwidget' width=''>&nbsp;&nbsp;{Hotkey}</td>" +
                 "<td align='left' class='td_taskwidget' width='50px'>&nbsp;&nbsp;{Creater}</td>" +
                 "<td align='right' class='td_taskwidget' width='80px'>&nbsp;&nbsp;{CreateTime}&nbsp;&nbsp;&nbsp;&nbsp;</td></tr>" +
                "</tpl>" +
                //end for
                "</tbody></table></td> </tr>" +
                "<tpl if=\"NeedMore==true && values.Data[0].TaskID!=''\">" +
                    "<tr id=\"ID_VALRELIO_Workflow_Portal_More\" style='height: 26px'><td>" +
                                    "<div id='more_div' class='more_div'><a href='javascript:void(0)' onclick='jumpurl(&apos;{Tag}&apos;)'>更多>></a></div>" +
                    "</td></tr></tpl>" +
                //end if
                " </table> </div>" ;
            // For an empty list the script list is swapped for a new empty one, so the reply names
            // no scripts but still names the css file.
            if (!hasData)
            {
                listJson.scriptFiles=new List<string>();
            }

            string callbackJson = JSONHelper.SerializeToJsonString(listJson);
#endregion

            Response.Write(callbackJson);
            // Response.End stops processing, so only the JSON string reaches the client.
            Response.End();
        }

        // 放入 onclick 属性内脚本字符串中的文字
        private static string EncodeScriptText(string value)
        {
            // The browser first decodes HTML entities in the onclick attribute and then parses the
            // script. So the value is escaped for a double-quoted JavaScript string first, and
            // that result is then attribute-encoded. A quote in the value therefore ends up
            // escaped inside the script string and closes neither the string nor the attribute.
            return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value));
        }

        /// <summary>
        /// Maps one query row to a display row. The hotkey HTML stays empty unless the row has
        /// HotKey JSON and showHotKey is true.
        /// </summary>
        private JsonTaskPortal createJsonTaskPortal(TaskPortalQuery query, bool showHotKey)
        {
           JsonTaskPortal jTP = new JsonTaskPortal();
           string hkResult = "";
           if (!string.IsNullOrEmpty(query.HotKey))
           {
               if (showHotKey)
               {
                   // The as cast yields null if the result is not a HotKey array, and the null
                   // check then skips all links.
                   HotKey[] hks = Ext.Net.JSON.Deserialize(query.HotKey, typeof(HotKey[])) as HotKey[];
                   if (hks != null)
                   {
                       foreach (var hk in hks)
                       {
                            // Only entries with Hk set produce a link; all others are skipped.
                            if (hk.Hk)
                            {

                                string texttitle = "";
                                // Chooses a default label from the text fields declared after this
                                // method. An Id not listed here leaves the default empty.
                                switch (hk.Id)
                                {
                                    case "advance":
                                        texttitle = VALRELIOWorkflow_textAdvance;
                                        break;
                                    case "trans":
                                        texttitle = VALRELIOWorkflow_textTrans;
                                        break;
                                    case "back":
                                        texttitle = VALRELIOWorkflow_textBack;
                                        break;
                                    case "finish":
                                        texttitle = VALRELIOWorkflow_textFinish;
                                        break;
                                    case "abort":
                                        texttitle = VALRELIOWorkflow_textAbort;
                                        break;
                                    case "reAbort":
                                        texttitle = VALRELIOWorkflow_textReAbort;
                                        break;
                                    case "rePlay":
                                        texttitle = VALRELIOWorkflow_textRePlay;
                                        break;
                            }
                            // The label is Txt, else Rt, else the default: with Txt empty and Rt
                            // set to X, the label is X.
                            string hkText = !string.IsNullOrEmpty(hk.Txt) ? hk.Txt : (!string.IsNullOrEmpty(hk.Rt) ? hk.Rt : texttitle);
                            // This is the string true only when the row's type name is exactly
                            // Task.
                            string hkIsTask = query.Type.Name == "Task" ? "true" : "false";
                            string hkDlg = hk.Dlg ? "true" : "false";
                            // The arguments are Id, the unquoted numeric task ID, the label, Rt,
                            // Rk, the task flag, the dialog flag and null; the free-text values
                            // pass through EncodeScriptText.
                            string _tmpOnClick = " onclick='doPortalHotKey(\"" + EncodeScriptText(hk.Id) + "\", " + query.ID.ToString() + ",\"" + EncodeScriptText(hkText) + "\",\"" + EncodeScriptText(!string.IsNullOrEmpty(hk.Rt) ? hk.Rt : "") + "\",\"" + EncodeScriptText(!string.IsNullOrEmpty(hk.Rk) ? hk.Rk : "") + "\",\"" + hkIsTask + "\",\"" + hkDlg + "\",null)'";

                            // Links are separated by &nbsp; with none before the first; the label
                            // is attribute-encoded for title and HTML-encoded for the link text.
                            hkResult += (string.IsNullOrEmpty(hkResult) ? "" : "&nbsp;") + "<a style='color:#0C68B5;'  href='javascript:void(0)' " + _tmpOnClick +
                                " title='" + HttpUtility.HtmlAttributeEncode(hkText) + "' >" + HttpUtility.HtmlEncode(hkText) + "</a>";
                        }
                    }
                }
               }
            }
            DateTime now = DateTime.Now;
            // Midnight at the start of today, in local time.
            DateTime dt = new DateTime(now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, DateTimeKind.Local);
           // The limit is compared with today's midnight rather than the current time. A limit at
           // 09:00 today counts as in progress even after 09:00, while one at midnight or earlier
           // counts as expired.
           jTP.LimitTime = query.LimitTime > dt ? "进行中" : "过期";
           jTP.Creater = query.CreatorName;
            // Only the year-month-day part is sent; the time of day is dropped.
            jTP.CreateTime = query.StarTime.ToString("yyyy-MM-dd");
           jTP.Hotkey = hkResult;
           jTP.Title = query.Name;
           // Real rows get their TaskID from the ID, while the placeholder's is empty, and the
           // template relies on that difference.
           jTP.TaskID = query.ID.ToString();

            return jTP;
        }

       /// <summary>
       /// Default hotkey labels, used by the switch in createJsonTaskPortal when a hotkey has
       /// neither Txt nor Rt.
       /// </summary>
       string VALRELIOWorkflow_textAdvance="发送";
       string VALRELIOWorkflow_textTrans="转发";
       string VALRELIOWorkflow_textBack="退回";
       string VALRELIOWorkflow_textFinish="完成";
       string VALRELIOWorkflow_textAbort="中止";
       string VALRELIOWorkflow_textReAbort="停办";
       string VALRELIOWorkflow_textRePlay = "拒绝停办";

       /// <summary>
       /// Only sets noData_Title; a type outside the six cases leaves it unchanged, which is empty
       /// on a fresh page.
       /// </summary>
       private void getInstance(string t_type)
       {
           switch (t_type)
           {
               case "todo":
                   noData_Title = "无待办";
                   break;
               case "toread":
                   noData_Title = "无待阅";
                   break;
               case "todoandread":
                   noData_Title = "无待办待阅";
                   break;
               case "processed":
                   noData_Title = "无已办";
                   break;
               case "haveread":
                   noData_Title = "无已阅";
                   break;
               case "proceandhaveread":
                   noData_Title = "无已办已阅";
                   break;
           }
       }
    }

    /// <summary>
    /// Root of the reply. Both file lists start empty so that Page_Load can add to them at once,
    /// and scriptFiles can be replaced with a new list.
    /// </summary>
    [Serializable]
    class JsonObj
    {

        JsonData _data;
        public JsonData data
        {
            get { return _data; }
            set { _data = value; }
        }


        List<string> _cssFiles=new List<string>();
        public List<string> cssFiles
        {
            get { return _cssFiles; }
            set { _cssFiles = value; }
        }

        List<string> _scriptFiles = new List<string>();
        public List<string> scriptFiles
        {
            get { return _scriptFiles; }
            set { _scriptFiles = value; }
        }

        object _scriptFragment;
        public object scriptFragment
        {
            get { return _scriptFragment; }
            set { _scriptFragment = value; }
        }

        object _template;
        public object template
        {
            get { return _template; }
            set { _template = value; }
        }
    }

    /// <summary>
    /// Holds the rows, the type tag and the more flag, which the template reads as Data, Tag and
    /// NeedMore.
    /// </summary>
    [Serializable]
    class JsonData
    {
        object _needmore;
        public object NeedMore
        {
            get { return _needmore; }
            set { _needmore = value; }
        }

        object _tag;
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }


        object _data;
        public object Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }


    /// <summary>
    /// One display row. Every field is a preformatted string, and Hotkey carries ready-made HTML.
    /// </summary>
    [Serializable]
    class JsonTaskPortal
    {
        string _taskid;
        public string TaskID
        {
            get { return _taskid; }
            set { _taskid = value; }
        }

        string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        string _hotkey;
        public string Hotkey
        {
            get { return _hotkey; }
            set { _hotkey = value; }
        }

        string _createTime;
        public string CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }

        string _limitTime;
        public string LimitTime
        {
            get { return _limitTime; }
            set { _limitTime = value; }
        }

        string _creater;
        public string Creater
        {
            get { return _creater; }
            set { _creater = value; }
        }
    }

    /// <summary>
    /// Shape of each entry in a row's HotKey JSON array, as filled by Ext.Net's JSON deserializer.
    /// </summary>
    [Serializable]
    class HotKey
    {
        /// <summary>
        /// 判断热键ID
        /// </summary>
        string _id;
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// 是否显示热键
        /// </summary>
        bool _hk;
        public bool Hk
        {
            get { return _hk; }
            set { _hk = value; }
        }

        /// <summary>
        /// 对应执行办理的规则
        /// </summary>
        string _rk;
        public string Rk
        {
            get { return _rk; }
            set { _rk = value; }
        }

        /// <summary>
        /// 对应执行办理的转移
        /// </summary>
        string _rt;
        /// <summary>
        /// Besides being passed to doPortalHotKey, Rt is the second choice for the link label.
        /// </summary>
        public string Rt
        {
            get { return _rt; }
            set { _rt = value; }
        }

        bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }


        /// <summary>
        /// An explicit label; when set, it takes priority over both Rt and the default text.
        /// </summary>
        string _txt;
        public string Txt
        {
            get { return _txt; }
            set { _txt = value; }
        }

        /// <summary>
        /// 对话框
        /// </summary>
        bool _dlg;
        public bool Dlg
        {
            get { return _dlg; }
            set { _dlg = value; }
        }
    }
}
