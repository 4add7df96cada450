using System.Linq;
using System.Reflection;

namespace Logging.OP
{
    /// <summary>
    /// Text of an object for a log line: strings and simple values as they are, other objects as
    /// their type and public properties and fields. A null receiver gives "null", so callers may
    /// log settings that were never loaded.
    /// </summary>
    public static class ToStringConverter
    {
        public static string ToStringForLogging(this object value)
        {
            if (value == null)
            {
                return "null";
            }

            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is System.DateTime)
            {
                return value.ToString();
            }

            var members = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name + " = " + p.GetValue(value))
                .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + " = " + f.GetValue(value)));

            return type.Name + " { " + string.Join(", ", members) + " }";
        }
    }
}
