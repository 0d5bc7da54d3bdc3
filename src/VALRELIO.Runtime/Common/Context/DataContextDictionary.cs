/*
 * String-keyed bag of context values that also carries a user ID.
 */
using System.Collections.Generic;

namespace VALRELIO.Runtime.Common.Context
{
    public class DataContextDictionary : Dictionary<string, object>
    {
        public string UserID { get; set; }

        /// <summary>
        /// A missing key gives null instead of throwing.
        /// </summary>
        public object GetValue(string key)
        {
            object value;
            return TryGetValue(key, out value) ? value : null;
        }
    }
}
