/*
 * Thin wrapper over Json.NET's JsonConvert.SerializeObject with default settings.
 */
using Newtonsoft.Json;

namespace VALRELIO.Runtime.Serialization.Json
{
    public class JSONHelper
    {
        public static string SerializeToJsonString(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
