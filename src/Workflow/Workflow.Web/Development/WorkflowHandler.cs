/*
 * Exposes workflow task, task-message and process controller operations over HTTP as plain text.
 * ProcessRequest reads the Function name and several JSON request fields, picks one handler method
 * by exact string match, and writes that method's string back as the response body. Each handler
 * reads the Paramas field again as a JSON array of ParamasInfo and takes its arguments from fixed
 * list positions. It then creates a fresh controller, calls one method, and turns the result into
 * text: JSON or ToString, or a fixed success text when the result is null. Any exception becomes
 * the response text. ParamasInfo, MethodInfo, ResultInfo and ClassInfo are plain property holders
 * that Json.NET fills from the request.
 */
using System;
using System.Web;
using System.Web.SessionState;
using VALRELIO.Workflow.Tasks;
using VALRELIO.Workflow.Tasks.Controllers;
using VALRELIO.Workflow.TaskMessage.Controllers;
using System.Collections.Generic;
using VALRELIO.Workflow.Biz.TaskMessage.Controllers.Result;
using System.Xml.Serialization;
using VALRELIO.Runtime;
using VALRELIO.Runtime.DataObject;
using System.Reflection;
using System.IO;
using Ext.Net;
using VALRELIO.Runtime.WebUI;
using VALRELIO.Runtime.WebUI.Query;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Runtime.WebControls;
using System.Web.UI;
using VALRELIO.Runtime.Common;
using Newtonsoft.Json;

namespace VALRELIO.Workflow.Web.Development
{
    /// <summary>
    /// Has no fields of its own, so nothing is shared between requests. IRequiresSessionState makes
    /// ASP.NET load the caller's session with read-write access before ProcessRequest runs.
    /// </summary>
    public class WorkflowHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable
        {
            // Returning false makes ASP.NET create a new handler instance for each request instead
            // of pooling one.
            get { return false; }
        }

        /// <summary>
        /// Expects the request fields Function, ClassInfo, MethodInfo and Paramas. Function names
        /// the operation and the other three carry JSON. All four are read before dispatch, so a
        /// bad ClassInfo or MethodInfo fails a call even when the chosen handler never needs them.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // Stays ok when Function matches none of the cases, so an unknown operation name is
            // answered with ok rather than with an error.
            string result = "ok";
            // Reading and parsing every request field happens inside this try, so a missing or
            // malformed field becomes response text instead of reaching ASP.NET's error handling.
            try
            {
                context.Response.ContentType = "text/plain";
                // The HttpRequest indexer checks the query string, then form fields, cookies and
                // server variables, so each field may arrive by GET or POST.
                string function = context.Request["Function"];
                // When the Function field is absent, Trim throws NullReferenceException and the
                // catch returns that exception text.
                function = function.Trim();

                string classinfomation = context.Request["ClassInfo"];
                // A ClassInfo value that is not valid JSON makes Json.NET throw, which ends the
                // request in the catch before any operation runs.
                ClassInfo cls = JsonConvert.DeserializeObject<ClassInfo>(classinfomation);

                string methodinfomation = context.Request["MethodInfo"];
                // mt is dereferenced two lines down, so MethodInfo must hold a JSON object; a JSON
                // null here makes the assignment throw and the request fail through the catch.
                MethodInfo mt = JsonConvert.DeserializeObject<MethodInfo>(methodinfomation);

                string paramasinfomation = context.Request["Paramas"];
                // Paramas is a JSON array of objects carrying Value and optionally Parama,
                // Paramtype and Paramadescr; Json.NET matches these names case-insensitively.
                List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
                // Attaches the parsed arguments to the method description; the handler methods
                // below parse Paramas from the request again rather than reading this list.
                mt.ParamasList = paramasList;
                // Matching is exact and case-sensitive on the full controller type name, an
                // underscore and the method name. For example, the Tasks and Processes
                // RuntimeUIController_Start entries reach different handlers with different
                // argument layouts.
                switch (function)
                {
                    //任务控制
                    //启动
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_Start":
                        result = Tasks_Start(context);
                        break;
                    //前进绕转-验证
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_AdvanceQuery":
                        result = Tasks_AdvanceQuery(context);
                        break;
                    //前进绕转
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_Advance":
                        result = Tasks_Advance(context);
                        break;
                    //后退绕转-验证
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_BackQuery":
                        result = Tasks_BackQuery(context);
                        break;
                    //后退绕转
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_Back":
                        result = Tasks_Back(context);
                        break;
                    //打开
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_Open":
                        result = Tasks_Open(context);
                        break;
                    //转办-验证
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_TransQuery":
                        result = Tasks_TransQuery(context);
                        break;
                    //转办
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_Trans":
                        result = Tasks_Trans(context);
                        break;
                    //恢复
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_Recover":
                        result = Tasks_Recover(context);
                        break;
                    //办理 无法操作 采用中断代替
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_Finish":
                        result = Tasks_Finish(context);
                        break;
                    //中断
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_Abort":
                        result = Tasks_Abort(context);
                        break;
                    //中断-验证
                    case "VALRELIO.Workflow.Tasks.Controllers.RuntimeUIController_AbortQuery":
                        result = Tasks_AbortQuery(context);
                        break;
                    //任务信息
                    //获取当前任务的用户信息
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_GetUserInfo":
                        result = TaskMessage_GetUserInfo(context);
                        break;
                    //获取流程／任务可以执行的操作
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_GetTaskCanProcess":
                        result = TaskMessage_GetTaskCanProcess(context);
                        break;
                    //获取任务的办理定义
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_GetTaskContent":
                        result = TaskMessage_GetTaskContent(context);
                        break;
                    //获取任务办理的URL
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_GetTaskURL":
                        result = TaskMessage_GetTaskURL(context);
                        break;
                    //获取任务办理的批注模板名称
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_GetAnnotateTemplate":
                        result = TaskMessage_GetAnnotateTemplate(context);
                        break;
                    //获得任务的批注
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_GetAnnotate":
                        result = TaskMessage_GetAnnotate(context);
                        break;
                    //设置任务的批注
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_SetAnnotate":
                        result = TaskMessage_SetAnnotate(context);
                        break;
                    //获得操作类型为操作结果定义的个数
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_GetOperCode":
                        result = TaskMessage_GetOperCode(context);
                        break;

                    //获得任务队列
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_GetTaskList":
                        result = TaskMessage_GetTaskList(context);
                        break;
                    //获得任务队列：个数
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_GetTaskListCount":
                        result = TaskMessage_GetTaskListCount(context);
                        break;
                    //获得任务队列信息配置
                    case "VALRELIO.Workflow.TaskMessage.Controllers.TaskMessageUIController_GetTaskConterConfig":
                        result = TaskMessage_GetTaskConterConfig(context);
                        break;


                    //流程控制
                    //验证流程启动
                    case "VALRELIO.Workflow.Processes.Controllers.RuntimeUIController_StartQuery":
                        result = Processes_StartQuery(context);
                        break;
                    //启动流程
                    case "VALRELIO.Workflow.Processes.Controllers.RuntimeUIController_Start":
                        result = Processes_Start(context);
                        break;
                    //终止流程
                    case "VALRELIO.Workflow.Processes.Controllers.RuntimeUIController_Abort":
                        result = Processes_Abort(context);
                        break;

                }
            }
            catch (Exception ex)
            {
                // Exception.ToString includes the type, message and stack trace, and it replaces
                // whatever result held; the response status code is left as it was.
                result = ex.ToString();
            }
            finally
            {
                // Runs on every path, so the client receives exactly one text body: the handler
                // result, ok, or the exception text.
                context.Response.Write(result);
            }
        }

        //启动
        public string Tasks_Start(HttpContext context)
        {
            // Starts a task from a TaskControl; the controller instance lives only for this call.
            RuntimeUIController wkf = new RuntimeUIController();
            TaskControl taskcontrol = null;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);

            // Paramas needs at least one entry, whose Value is the TaskControl as a JSON string
            // nested inside the Paramas JSON. An empty list throws ArgumentOutOfRangeException,
            // which becomes the response text.
            string ftask = paramasList[0].Value;
            taskcontrol = JsonConvert.DeserializeObject<TaskControl>(ftask);

            VALRELIO.Workflow.Tasks.Task task = wkf.Start(taskcontrol);
            // A null task is reported with the fixed success text; otherwise the response is
            // whatever Task.ToString produces, not JSON.
            if (task == null)
            {
                return "执行成功";
            }
            else
            {
                return task.ToString();
            }

        }
        //前进绕转-验证
        public string Tasks_AdvanceQuery(HttpContext context)
        {

            // Reads user, org group and operation from Paramas positions 0, 1 and 2 in that order;
            // fewer than three entries throw and the exception text is returned.
            string user = "";
            string orggroup = "";
            string operation = "";
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            user = paramasList[0].Value;
            orggroup = paramasList[1].Value;
            operation = paramasList[2].Value;

            RuntimeUIController wkf = new RuntimeUIController();
            TaskControl taskcontrol = wkf.AdvanceQuery(user, orggroup, operation);
            // A null TaskControl maps to the fixed success text. A non-null one is returned
            // through ToString rather than serialized, unlike the TaskMessage handlers, which
            // return JSON.
            if (taskcontrol == null)
            {
                return "执行成功";
            }
            else
            {
                return taskcontrol.ToString();
            }


        }
        //前进绕转
        public string Tasks_Advance(HttpContext context)
        {
            // Same first three positions as Tasks_AdvanceQuery plus a fourth entry whose Value is
            // TaskControl JSON, so a call needs at least four Paramas entries.
            string user = "";
            string orggroup = "";
            string operation = "";
            TaskControl taskcontrol = null;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);

            // The TaskControl is parsed before the first three values are read, so bad JSON at
            // position 3 fails the request before any controller is created.
            string ftask = paramasList[3].Value;
            taskcontrol = JsonConvert.DeserializeObject<TaskControl>(ftask);

            user = paramasList[0].Value;
            orggroup = paramasList[1].Value;
            operation = paramasList[2].Value;

            RuntimeUIController wkf = new RuntimeUIController();
            // Arguments go to the controller in the order user, org group, operation, task
            // control.
            VALRELIO.Workflow.Tasks.Task FTask = wkf.Advance(user, orggroup, operation, taskcontrol);
            if (FTask == null)
            {
                return "执行成功";
            }
            else
            {
                return FTask.ToString();
            }

        }
        //后退绕转-验证
        public string Tasks_BackQuery(HttpContext context)
        {
            // Same three positional arguments and result handling as Tasks_AdvanceQuery, but calls
            // BackQuery.
            string user = "";
            string orggroup = "";
            string operation = "";
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            user = paramasList[0].Value;
            orggroup = paramasList[1].Value;
            operation = paramasList[2].Value;

            RuntimeUIController wkf = new RuntimeUIController();
            TaskControl taskcontrol = wkf.BackQuery(user, orggroup, operation);
            if (taskcontrol == null)
            {
                return "执行成功";
            }
            else
            {
                return taskcontrol.ToString();
            }

        }
        //后退绕转
        public string Tasks_Back(HttpContext context)
        {
            // Same four-entry layout as Tasks_Advance, with the TaskControl JSON at position 3,
            // but calls Back.
            string user = "";
            string orggroup = "";
            string operation = "";
            TaskControl taskcontrol = null;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);

            string ftask = paramasList[3].Value;
            taskcontrol = JsonConvert.DeserializeObject<TaskControl>(ftask);

            user = paramasList[0].Value;
            orggroup = paramasList[1].Value;
            operation = paramasList[2].Value;

            RuntimeUIController wkf = new RuntimeUIController();
            VALRELIO.Workflow.Tasks.Task FTask = wkf.Back(user, orggroup, operation, taskcontrol);

            if (FTask == null)
            {
                return "执行成功";
            }
            else
            {
                return FTask.ToString();
            }

        }
        //打开
        public string Tasks_Open(HttpContext context)
        {
            // Reads only Paramas[0], as the user; any further entries are ignored.
            string user = "";
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            user = paramasList[0].Value;
            RuntimeUIController wkf = new RuntimeUIController();
            VALRELIO.Workflow.Tasks.Task task = wkf.Open(user);
            if (task == null)
            {
                return "执行成功";
            }
            else
            {
                return task.ToString();
            }

        }
        //转办-验证
        public string Tasks_TransQuery(HttpContext context)
        {
            // Takes only the user from Paramas[0], unlike Tasks_Trans, which needs four entries.
            string user = "";
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            user = paramasList[0].Value;
            RuntimeUIController wkf = new RuntimeUIController();
            TaskControl taskcontrol = wkf.TransQuery(user);
            if (taskcontrol == null)
            {
                return "执行成功";
            }
            else
            {
                return taskcontrol.ToString();
            }

        }
        //转办
        public string Tasks_Trans(HttpContext context)
        {
            // Uses the four-entry layout: user, org group and operation at 0 to 2 and TaskControl
            // JSON at 3.
            string user = "";
            string orggroup = "";
            string operation = "";
            TaskControl taskcontrol = null;

            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);

            string ftask = paramasList[3].Value;
            taskcontrol = JsonConvert.DeserializeObject<TaskControl>(ftask);

            user = paramasList[0].Value;
            orggroup = paramasList[1].Value;
            operation = paramasList[2].Value;

            RuntimeUIController wkf = new RuntimeUIController();
            VALRELIO.Workflow.Tasks.Task FTask = wkf.Trans(user, orggroup, operation, taskcontrol);


            if (FTask == null)
            {
                return "执行成功";
            }
            else
            {
                return FTask.ToString();
            }

        }
        //恢复
        public string Tasks_Recover(HttpContext context)
        {
            // Single-argument form: the user comes from Paramas[0] and a null task becomes the
            // fixed success text.
            string user = "";
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            user = paramasList[0].Value;
            RuntimeUIController wkf = new RuntimeUIController();
            VALRELIO.Workflow.Tasks.Task task = wkf.Recover(user);
            if (task == null)
            {
                return "执行成功";
            }
            else
            {
                return task.ToString();
            }

        }
        //办理 无法操作 采用中断代替
        public string Tasks_Finish(HttpContext context)
        {
            // Single-argument form like Tasks_Open, passing the user to the controller's Finish.
            string user = "";
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            user = paramasList[0].Value;
            RuntimeUIController wkf = new RuntimeUIController();
            VALRELIO.Workflow.Tasks.Task task = wkf.Finish(user);
            if (task == null)
            {
                return "执行成功";
            }
            else
            {
                return task.ToString();
            }

        }
        //中断
        public string Tasks_Abort(HttpContext context)
        {
            // Four-entry layout with TaskControl JSON at position 3, passed last to Abort.
            string user = "";
            string orggroup = "";
            string operation = "";
            TaskControl taskcontrol = null;

            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);

            string ftask = paramasList[3].Value;
            taskcontrol = JsonConvert.DeserializeObject<TaskControl>(ftask);

            user = paramasList[0].Value;
            orggroup = paramasList[1].Value;
            operation = paramasList[2].Value;

            RuntimeUIController wkf = new RuntimeUIController();
            VALRELIO.Workflow.Tasks.Task FTask = wkf.Abort(user, orggroup, operation, taskcontrol);
            if (FTask == null)
            {
                return "执行成功";
            }
            else
            {
                return FTask.ToString();
            }

        }
        //中断-验证
        public string Tasks_AbortQuery(HttpContext context)
        {
            // Three positional arguments as in Tasks_AdvanceQuery; the local named task holds the
            // TaskControl that AbortQuery returns.
            string user = "";
            string orggroup = "";
            string operation = "";
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            user = paramasList[0].Value;
            orggroup = paramasList[1].Value;
            operation = paramasList[2].Value;

            RuntimeUIController wkf = new RuntimeUIController();
            TaskControl task = wkf.AbortQuery(user, orggroup, operation);
            if (task == null)
            {
                return "执行成功";
            }
            else
            {
                return task.ToString();
            }

        }

        //任务消息控制器
        //获取当前任务的用户信息
        public string TaskMessage_GetUserInfo(HttpContext context)
        {
            // Ignores Paramas entirely. If GetUserInfo returns null, reading info.OrgFilter throws
            // and the catch returns the exception text.
            TaskMessageUIController tm = new TaskMessageUIController();
            VALRELIO.Workflow.Biz.TaskMessage.Controllers.Result.UserInfo info = tm.GetUserInfo();
            // Produces two lines, for example OrgFilter:a; on the first and UserData:b on the
            // second, with each value formatted by string.Format.
            return string.Format("OrgFilter:{0};{1}UserData:{2}", info.OrgFilter, Environment.NewLine, info.UserData);

        }
        //获取流程／任务可以执行的操作
        public string TaskMessage_GetTaskCanProcess(HttpContext context)
        {
            // processid stays 0 when Paramas[0].Value is not a valid int, for example 12a or
            // 3000000000, which is beyond int range. The controller is then called with 0 instead
            // of the request failing.
            int processid = 0;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);

            int.TryParse(paramasList[0].Value, out processid);
            TaskMessageUIController tm = new TaskMessageUIController();

            CanOperation result = tm.GetTaskCanProcess(processid);
            if (result == null)
            {
                return "执行成功";
            }
            else
            {

                // A non-null result is returned as the Json.NET JSON of its public members.
                return JsonConvert.SerializeObject(result);
            }

        }
        //获取任务的办理定义
        public string TaskMessage_GetTaskContent(HttpContext context)
        {
            // Same process-id parsing as TaskMessage_GetTaskCanProcess: an unparsable value
            // becomes 0.
            int processid = 0;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            int.TryParse(paramasList[0].Value, out processid);
            TaskMessageUIController tm = new TaskMessageUIController();

            // Declared as object, so Json.NET serializes whatever runtime type the controller
            // returns.
            object result = tm.GetTaskContent(processid);
            if (result == null)
            {
                return "执行成功";
            }
            else
            {
                return JsonConvert.SerializeObject(result);
            }

        }
        //获取任务办理的URL
        public string TaskMessage_GetTaskURL(HttpContext context)
        {
            // Process id comes from Paramas[0] and falls back to 0 when it is not an int.
            int processid = 0;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);

            int.TryParse(paramasList[0].Value, out processid);
            TaskMessageUIController tm = new TaskMessageUIController();

            TaskURL urlstr = tm.GetTaskURL(processid);
            if (urlstr == null)
            {
                return "执行成功";
            }
            else
            {
                return JsonConvert.SerializeObject(urlstr);
            }

        }
        //获取任务办理的批注模板名称
        public string TaskMessage_GetAnnotateTemplate(HttpContext context)
        {
            // Process id comes from Paramas[0] and falls back to 0 when it is not an int; a
            // non-null template is returned as JSON.
            int processid = 0;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            int.TryParse(paramasList[0].Value, out processid);
            TaskMessageUIController tm = new TaskMessageUIController();

            AnnotateTemplate result = tm.GetAnnotateTemplate(processid);
            if (result == null)
            {
                return "执行成功";
            }
            else
            {
                return JsonConvert.SerializeObject(result);
            }

        }
        //获得任务的批注
        public string TaskMessage_GetAnnotate(HttpContext context)
        {
            // Process id comes from Paramas[0] and falls back to 0 when it is not an int; a
            // non-null annotation is returned as JSON.
            int processid = 0;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            int.TryParse(paramasList[0].Value, out processid);
            TaskMessageUIController tm = new TaskMessageUIController();

            Annotate result = tm.GetAnnotate(processid);
            if (result == null)
            {
                return "执行成功";
            }
            else
            {
                return JsonConvert.SerializeObject(result);
            }

        }
        //设置任务的批注
        public string TaskMessage_SetAnnotate(HttpContext context)
        {
            // Paramas holds process id, title and content at positions 0, 1 and 2. The fixed
            // success text is returned whenever SetAnnotate comes back without throwing.
            int processid = 0;
            string title = "";
            string content = "";
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            int.TryParse(paramasList[0].Value, out processid);
            title = paramasList[1].Value;
            content = paramasList[2].Value;
            TaskMessageUIController tm = new TaskMessageUIController();
            tm.SetAnnotate(processid, title, content);

            return "执行成功";

        }
        //获得操作类型为操作结果定义的个数
        public string TaskMessage_GetOperCode(HttpContext context)
        {
            // Parsed as long, so ids beyond int range are accepted; an unparsable value becomes 0.
            long operationid = 0;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            long.TryParse(paramasList[0].Value, out operationid);
            TaskMessageUIController tm = new TaskMessageUIController();
            int count = tm.GetOperCode(operationid);
            // Returns a fixed label followed by the count; a count of 5 gives the label and then
            // 5.
            return "查询个数为：" + count;

        }

        //获得任务队列
        public string TaskMessage_GetTaskList(HttpContext context)
        {
            // Paramas[0].Value must be a QueryPlan in JSON. A JSON null gives qp null, which is
            // passed on to the controller as it is.
            QueryPlan qp = null;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            string plan = paramasList[0].Value;
            qp = JsonConvert.DeserializeObject<QueryPlan>(plan);
            TaskMessageUIController tm = new TaskMessageUIController();
            IWebUIPager ret = tm.GetTaskList(qp);
            if (ret == null)
            {
                return "执行成功";
            }
            else
            {
                // The pager is serialized with its runtime type's public members.
                return JsonConvert.SerializeObject(ret);
            }

        }
        //获得任务队列：个数
        public string TaskMessage_GetTaskListCount(HttpContext context)
        {
            // Same QueryPlan input as TaskMessage_GetTaskList, but returns only the count after
            // the fixed label.
            QueryPlan qp = null;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            string plan = paramasList[0].Value;
            qp = JsonConvert.DeserializeObject<QueryPlan>(plan);
            TaskMessageUIController tm = new TaskMessageUIController();
            int ret = tm.GetTaskListCount(qp);
            return "查询个数为：" + ret;

        }
        //获得任务队列信息配置
        public string TaskMessage_GetTaskConterConfig(HttpContext context)
        {
            // The initial text is always overwritten by the controller's string, which is returned
            // with no null check here.
            string result = "执行结束";
            string objectname = "";
            string configname = "";
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            objectname = paramasList[0].Value;
            configname = paramasList[1].Value;
            TaskMessageUIController tm = new TaskMessageUIController();
            result = tm.GetTaskConterConfig(objectname, configname);
            return result;
        }

        //流程控制器
        //验证流程启动
        public string Processes_StartQuery(HttpContext context)
        {
            // Paramas holds user, run tag and business id at positions 0, 1 and 2; a run tag that
            // is not an int becomes 0.
            string result = "执行结束";
            string user = "";
            int runtag = 0;
            string businessId = "";
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);
            user = paramasList[0].Value;
            int.TryParse(paramasList[1].Value, out runtag);
            businessId = paramasList[2].Value;//IProcess实例

            VALRELIO.Workflow.Processes.Controllers.RuntimeUIController tm = new VALRELIO.Workflow.Processes.Controllers.RuntimeUIController();
            tm.StartQuery(user, runtag, businessId);
            // The fixed completion text is returned whenever StartQuery comes back without
            // throwing.
            return result;

        }
        //启动流程
        public string Processes_Start(HttpContext context)
        {
            // Takes four entries: user, run tag, business id, and TaskControl JSON at position 3.
            // The response is the string the process controller's Start returns.
            string result = "执行结束";
            string user = "";
            int runtag = 0;
            string businessId = "";
            TaskControl task = null;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);

            string ftask = paramasList[3].Value;
            task = JsonConvert.DeserializeObject<TaskControl>(ftask);

            user = paramasList[0].Value;
            int.TryParse(paramasList[1].Value, out runtag);
            businessId = paramasList[2].Value;//IProcess实例

            VALRELIO.Workflow.Processes.Controllers.RuntimeUIController tm = new VALRELIO.Workflow.Processes.Controllers.RuntimeUIController();
            result = tm.Start(user, runtag, businessId, task);
            return result;

        }
        //终止流程
        public string Processes_Abort(HttpContext context)
        {
            // The layout differs from the task handlers: the user is at position 0 and the
            // TaskControl JSON at position 1.
            string result = "执行结束";
            string user = "";
            TaskControl task = null;
            string paramasinfomation = context.Request["Paramas"];
            List<ParamasInfo> paramasList = JsonConvert.DeserializeObject<List<ParamasInfo>>(paramasinfomation);

            string ftask = paramasList[1].Value;
            task = JsonConvert.DeserializeObject<TaskControl>(ftask);

            user = paramasList[0].Value;

            VALRELIO.Workflow.Processes.Controllers.RuntimeUIController tm = new VALRELIO.Workflow.Processes.Controllers.RuntimeUIController();
            tm.Abort(user, task);
            // The fixed completion text is returned whenever Abort comes back without throwing.
            return result;

        }


    }
    /// <summary>
    /// One positional argument in the Paramas array; the handlers read only Value. Json.NET builds
    /// it through the parameterless constructor and public setters.
    /// </summary>
    public class ParamasInfo
    {
        private string parama = null; //参数
        private string paramtype = null;//参数类型
        private string paramadescr = null;//参数描述
        /// <summary>
        /// Holds the argument text. Nested objects such as TaskControl or QueryPlan arrive here as
        /// a JSON string that the handlers parse a second time.
        /// </summary>
        private string value = null;

        public string Parama
        {
            get
            {
                return parama;
            }
            set
            {
                parama = value;
            }
        }

        public string Paramtype
        {
            get
            {
                return paramtype;
            }
            set
            {
                paramtype = value;
            }
        }

        public string Paramadescr
        {
            get
            {
                return paramadescr;
            }
            set
            {
                paramadescr = value;
            }
        }

        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                // this. is needed because the setter's implicit parameter is also named value and
                // would otherwise shadow the field.
                this.value = value;
            }
        }



        public ParamasInfo()
        {

        }

        /// <summary>
        /// Cuts the four fields out of one JSON object by string position instead of using a JSON
        /// parser. It relies on the keys appearing in the order parama, paramtype, value,
        /// paramadescr, in lowercase and with string values.
        /// </summary>
        public ParamasInfo(string json)
            : this()
        {
            json = json.Trim();
            // Removes every space, including spaces inside values, and drops closing braces and ,{
            // separators. The leading { stays, and the offsets below count on it.
            json = json.Replace(" ", "");
            json = json.Replace("}", "");
            json = json.Replace(",{", "");
            // The start lands just past the opening quote of the parama value, and the length
            // assumes the parama key begins right after the leading brace. For
            // {"parama":"X","paramtype":... the key is at 1, the value starts at 11, paramtype's
            // key is at 14, and 14 − 13 gives length 1, yielding X.
            string parame = json.Substring(json.IndexOf("\"parama\":\"") + "\"parama\":".Length + 1, json.IndexOf("\"paramtype\":\"") - "\"parama\":".Length - 4);
            string paramtype = json.Substring(json.IndexOf("\"paramtype\":\"") + "\"paramtype\":".Length + 1, json.IndexOf("\"value\":") - json.IndexOf("\"paramtype\":\"") - "\"paramtype\":".Length - 4);

            // The value runs from just after its opening quote up to a fixed offset before the
            // paramadescr key. Paramadescr starts after its own opening quote and stops two
            // characters before the end of the string.
            string value = json.Substring(json.IndexOf("\"value\":\"") + "\"value\":".Length + 1, json.IndexOf("\"paramadescr\":\"") - json.IndexOf("\"value\":\"") - "\"value\":".Length - 3);
            string paramdec = json.Substring(json.IndexOf("\"paramadescr\":\"") + "\"paramadescr\":".Length + 1, json.Length - json.IndexOf("\"paramadescr\":\"") - "\"paramadescr\":".Length - 3);

            parama = parame;
            paramadescr = paramdec;
            this.paramtype = paramtype;
            this.value = value;

        }
    }
    /// <summary>
    /// Describes one method by name, description and parameter count. ProcessRequest fills it from
    /// the MethodInfo field and then replaces ParamasList with the separately parsed Paramas.
    /// </summary>
    public class MethodInfo
    {
        private string methodname = null; //方法名称
        private string methoddesc = null; //方法描述
        /// <summary>
        /// The count is kept as text, and nothing here ties it to ParamasList.Count.
        /// </summary>
        private string paramanums = null; //参数个数
        private List<ParamasInfo> paramas = null;
        private ResultInfo result = null;

        public string Methodname
        {
            get
            {
                return methodname;
            }
            set
            {
                methodname = value;
            }
        }

        public string Methoddesc
        {
            get
            {
                return methoddesc;
            }
            set
            {
                methoddesc = value;
            }
        }

        public string Paramanums
        {
            get
            {
                return paramanums;
            }
            set
            {
                paramanums = value;
            }
        }

        public List<ParamasInfo> ParamasList
        {
            get
            {
                return paramas;
            }
            set
            {
                paramas = value;
            }
        }

        public ResultInfo Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }


        /// <summary>
        /// Starts with an empty parameter list and an empty ResultInfo, so both are non-null until
        /// JSON or a caller sets them.
        /// </summary>
        public MethodInfo()
        {
            paramas = new List<ParamasInfo>();
            result = new ResultInfo();
        }

        public MethodInfo(string json)
            : this()
        {



        }
    }
    /// <summary>
    /// Has the same name, type and description fields as ParamasInfo but no value; MethodInfo keeps
    /// one as its Result.
    /// </summary>
    public class ResultInfo
    {
        private string parama = null; //参数
        private string paramtype = null;//参数类型
        private string paramadescr = null;//参数描述

        public string Parama
        {
            get
            {
                return parama;
            }
            set
            {
                parama = value;
            }
        }

        public string Paramtype
        {
            get
            {
                return paramtype;
            }
            set
            {
                paramtype = value;
            }
        }

        public string Paramadescr
        {
            get
            {
                return paramadescr;
            }
            set
            {
                paramadescr = value;
            }
        }


        public ResultInfo()
        {

        }
        public ResultInfo(string json)
            : this()
        {



        }
    }

    /// <summary>
    /// Describes a class by name, namespace, file, assembly, inheritance text and description, and
    /// lists its methods in MethodList.
    /// </summary>
    public class ClassInfo
    {
        private string classname = null; //类名
        private string gnamespace = null; //命名空间
        private string file = null; //文件
        private string dll = null; //dll
        private string ginherit = null; //继承关系
        private string descr = null; //类描述    
        private List<MethodInfo> methods = null; //类的方法属性  

        public string Classname
        {
            get
            {
                return classname;
            }
            set
            {
                classname = value;
            }
        }

        public string Gnamespace
        {
            get
            {
                return gnamespace;
            }
            set
            {
                gnamespace = value;
            }
        }

        public string File
        {
            get
            {
                return file;
            }
            set
            {
                file = value;
            }
        }

        public string Dll
        {
            get
            {
                return dll;
            }
            set
            {
                dll = value;
            }
        }

        public string Ginherit
        {
            get
            {
                return ginherit;
            }
            set
            {
                ginherit = value;
            }
        }

        public string Descr
        {
            get
            {
                return descr;
            }
            set
            {
                descr = value;
            }
        }

        public List<MethodInfo> MethodList
        {
            get
            {
                return methods;
            }
            set
            {
                methods = value;
            }
        }


        /// <summary>
        /// Leaves MethodList null, unlike MethodInfo, which creates its list up front; Json.NET
        /// assigns a new list when the JSON carries MethodList.
        /// </summary>
        public ClassInfo()
        {

        }

        public ClassInfo(string json)
        {



        }

    }
}
