// Ext.NET 的替身（Ext.NET 在此无法获得）：JSON 反序列化交给 Newtonsoft.Json
using System;
using Newtonsoft.Json;

namespace Ext.Net
{
    public class JSON
    {
        public static object Deserialize(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }
}
