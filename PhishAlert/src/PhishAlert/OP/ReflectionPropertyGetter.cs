/*
 * Reads a public instance property or field by name through late-bound reflection; any failure is
 * logged and swallowed, and null is returned in its place.
 */
using System;

namespace PhishAlert.OP
{
    using System.Reflection;
    using Logging.Api;

    internal class ReflectionPropertyGetter
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static object GetProperty(object thing, string propName)
        {
            object value = null;

            try
            {
                object[] args = new object[0];
                // On a COM object the call goes by name through IDispatch, and the empty argument
                // array makes it a plain getter call. A null thing throws here, so it also ends in
                // null.
                value = thing.GetType().InvokeMember(propName, BindingFlags.GetProperty | BindingFlags.GetField | BindingFlags.Public | BindingFlags.Instance, null, thing, args);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return value;
        }
    }
}
