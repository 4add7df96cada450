using Logging.Api;
using Logging.OP;
using Newtonsoft.Json;

namespace Common.Json
{
    public class CommonJsonConverter
    {
        /// <summary>
        /// Thin pass-through to Newtonsoft defaults so callers share one serialization setup;
        /// exceptions propagate.
        /// </summary>
        public static object DeserializeObject(string value)
        {
            object result = JsonConvert.DeserializeObject(value);
            return result;
        }

        public static T DeserializeObject<T>(string value)
        {
            T result = JsonConvert.DeserializeObject<T>(value);
            return result;
        }

        public static string SerializeObject(object value)
        {
            var actual = JsonConvert.SerializeObject(value);
            return actual;
        }
    }
}
