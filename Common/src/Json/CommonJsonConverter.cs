/*
 * Static pass-throughs to Newtonsoft JsonConvert with default settings; invalid JSON throws to the
 * caller. The untyped overload returns Json.NET objects such as JObject or JArray rather than a
 * typed value.
 */
using Logging.Api;
using Logging.OP;
using Newtonsoft.Json;

namespace Common.Json
{
    public class CommonJsonConverter
    {
        public static object DeserializeObject(string value)
        {
            return JsonConvert.DeserializeObject(value);
        }

        public static T DeserializeObject<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }

        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
