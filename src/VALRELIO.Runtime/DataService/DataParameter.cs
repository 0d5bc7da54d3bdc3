/*
 * Name, value and DbType of one SQL parameter handed to the data access calls.
 */
using System.Data;

namespace VALRELIO.Runtime.DataService
{
    public class DataParameter
    {
        public string Name;
        public object Value;
        public DbType Type;

        public DataParameter(string name, object value, DbType type)
        {
            Name = name;
            Value = value;
            Type = type;
        }
    }
}
