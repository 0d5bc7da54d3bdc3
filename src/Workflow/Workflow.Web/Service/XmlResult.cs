//--------------------------------------------------------------------
//XmlResult.cs
//MMX服务器端返回对象
//--------------------------------------------------------------------
using System;
using System.Web;
using System.Xml;
using System.Data;

namespace VALRELIO.Workflow.Web.Service
{
    /// <summary>
    /// Holds the XML document returned to clients. A Result root carries ErrorCode, or the document
    /// comes from a DataSet, a file or XML text.
    /// </summary>
    public class XmlResult
    {
        /// <summary>
        /// Every constructor assigns this, and all later calls build on it.
        /// </summary>
        public XmlDocument xmlDoc;

        // 在创建XmlDocument的过程中，首先创建一个Result节点，再创建子节点ErrorCode，包含错误码，如果不为0，则有错误进一步描述，描述节点为：
        // 错误码0:InfoMessage 表示是一般信息提示
        // 错误码1:WarningMessage  告警提示信息，这里会弹出一个Alert窗口。错误码=1发生在XmlWarning。
        // 错误码1000: ErrorMessage  发生错误的描述，通常的客户端会弹出一个窗口显示该错误。错误码1000发生在XmlError.
        private static XmlElement NewElement(XmlDocument xmlDoc, string sName, string sText)
        {
            XmlElement node = xmlDoc.CreateElement(sName);
            node.InnerText = sText;
            return node;
        }
        /// <summary>
        /// ErrorCode is always added. A message node is added only when the message is non-empty.
        /// </summary>
        private static XmlDocument initXmlDoc(int Code, string sMessage)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration XmlDoc_Declaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(XmlDoc_Declaration);
            xmlDoc.AppendChild(xmlDoc.CreateElement("Result"));
            xmlDoc.DocumentElement.AppendChild(NewElement(xmlDoc, "ErrorCode", Code.ToString()));
            if (!(String.IsNullOrEmpty(sMessage)))
            {
                String nodeName = "";
                switch (Code)
                {
                    case 0: nodeName = "InfoMessage"; break;
                    case 1: nodeName = "WarningMessage"; break;
                    case 1000: nodeName = "ErrorMessage"; break;
                    // An unknown code throws only when a message is given. Code 5 with "x" throws,
                    // while code 5 with "" returns a document with ErrorCode 5 alone.
                    default: throw new XmlError(String.Format(Res.Str["errorFormatInvalidCodeParamIninitXmlDoc"], Code));
                }
                if (!(String.IsNullOrEmpty(nodeName)))
                {
                    xmlDoc.DocumentElement.AppendChild(NewElement(xmlDoc, nodeName, sMessage));
                }
            }
            return xmlDoc;
        }
        private static XmlDocument initXmlDoc(DataSet dsData)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The root is the DataSet's own element, not Result. ErrorCode 0 is added after the
            // tables as the root's last child.
            xmlDoc.LoadXml(dsData.GetXml());
            XmlDeclaration XmlDoc_Declaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.InsertBefore(XmlDoc_Declaration, xmlDoc.DocumentElement);
            xmlDoc.DocumentElement.AppendChild(NewElement(xmlDoc, "ErrorCode", "0"));
            return xmlDoc;
        }
        private static XmlDocument initXmlDoc(String XmlFileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(XmlFileName);
            return xmlDoc;
        }
        private static XmlDocument initXmlDoc(String XmlContent, bool bContent)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(XmlContent);
            return xmlDoc;
        }
        public XmlResult() { xmlDoc = initXmlDoc(0, ""); }
        public XmlResult(string sInfoMessage) { xmlDoc = initXmlDoc(0, sInfoMessage); }
        public XmlResult(int Code, string sMessage) { xmlDoc = initXmlDoc(Code, sMessage); }
        /// <summary>
        /// bFileName true treats the string as a file path, and false as XML text.
        /// </summary>
        public XmlResult(string sXMLData, bool bFileName) { xmlDoc = bFileName ? initXmlDoc(sXMLData) : initXmlDoc(sXMLData, true); }
        public XmlResult(DataSet dsData) { xmlDoc = initXmlDoc(dsData); }

        /// <summary>
        /// The element is created by this document but not attached. The caller must append it
        /// where it belongs.
        /// </summary>
        public XmlElement NewElement(string sName, string sText)
        {
            XmlElement node = xmlDoc.CreateElement(sName);
            node.InnerText = sText;
            return node;
        }

        public XmlElement NewElement(string sName, int iData)
        {
            XmlElement node = xmlDoc.CreateElement(sName);
            node.InnerText = iData.ToString();
            return node;
        }
        /// <summary>
        /// The document, declaration included, is saved straight to the response stream and
        /// flushed.
        /// </summary>
        public void Output(HttpContext context)
        {
            xmlDoc.Save(context.Response.OutputStream);
            context.Response.OutputStream.Flush();
        }
    }
    // XmlWarning 和 XmlError作为异常继承基类XmlResultException，可以携带输出类XmlResult直接返回给客户端
    // 客户端可以根据错误码判断出发生了什么情况，下面两个类就是分别对应XmlResult定义时的错误码。
    public class XmlResultException : Exception
    {
        /// <summary>
        /// The base constructor leaves this null. XmlWarning and XmlError fill it with a matching
        /// document.
        /// </summary>
        public XmlResult result;
        public XmlResultException(string sExceptionMessage) : base(sExceptionMessage) { }
    }
    public class XmlWarning : XmlResultException
    {
        /// <summary>
        /// Code 1 yields a WarningMessage node holding the message.
        /// </summary>
        public XmlWarning(string sWarningMessage) : base(sWarningMessage) { result = new XmlResult(1, sWarningMessage); }
    }
    public class XmlError : XmlResultException
    {
        /// <summary>
        /// Code 1000 yields an ErrorMessage node. Code 1000 is valid in initXmlDoc, so building it
        /// never throws again.
        /// </summary>
        public XmlError(string sErrorMessage) : base(sErrorMessage) { result = new XmlResult(1000, sErrorMessage); }
    }
}
