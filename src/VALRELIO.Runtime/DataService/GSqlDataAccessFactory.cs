/*
 * Keeps a static map from data-source name to GSqlDataAccess, which Load rebuilds from a config
 * file and GetDataAccess reads. Load has to run before any lookup, because the map starts empty
 * and an unknown name throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace VALRELIO.Runtime.DataService
{
    public class GSqlDataAccessFactory
    {
        private static Dictionary<string, GSqlDataAccess> dataSources = new Dictionary<string, GSqlDataAccess>();

        public static GSqlDataAccess GetDataAccess(string dataSource)
        {
            // A null or empty name falls back to the entry named default.
            string sName = string.IsNullOrEmpty(dataSource) ? "default" : dataSource;
            GSqlDataAccess da;
            if (!dataSources.TryGetValue(sName, out da))
            {
                throw new Exception(string.Format("Data source '{0}' not found.", sName));
            }
            return da;
        }

        // 读入配置文件（biz.config）中的数据源
        public static void Load(string sConfigFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sConfigFile);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // The prefix is bound to the root element's namespace so that the XPath steps below
            // match elements in it.
            nsmgr.AddNamespace("ns", doc.DocumentElement.NamespaceURI);

            Dictionary<string, GSqlDataAccess> list = new Dictionary<string, GSqlDataAccess>();
            foreach (XmlElement source in doc.SelectNodes("/ns:application/ns:ds/ns:dataSources/ns:dataSource", nsmgr))
            {
                StringBuilder sb = new StringBuilder();
                foreach (XmlElement property in source.SelectNodes("ns:properties/ns:property", nsmgr))
                {
                    // Each property adds name=value; to the string, e.g. Server=db;Port=3306; for
                    // two properties.
                    sb.AppendFormat("{0}={1};", property.GetAttribute("name"), property.InnerText);
                }
                // A repeated source name keeps the last definition.
                list[source.GetAttribute("name")] = new GSqlDataAccess(source.SelectSingleNode("ns:providerName", nsmgr).InnerText, sb.ToString());
            }
            // The map is replaced whole, so a lookup sees either the old set or the complete new
            // one.
            dataSources = list;
        }
    }
}
