/*
 * Deserializes JSON without throwing on malformed text: when Json.NET raises JsonReaderException,
 * the methods log it and return false. Other exceptions, such as JsonSerializationException when
 * JSON cannot be mapped to T, are not caught and reach the caller.
 */
using System.Reflection;
using Logging.Api;
using Newtonsoft.Json;

namespace Common.Json
{
    public class TryJsonConvert
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool TryDeserializeObject(string value, out object result)
        {
            var isSuccess = false;
            // On failure the out value stays null.
            result = null;

            try
            {
                result = JsonConvert.DeserializeObject(value);
                isSuccess = true;
            }
            catch (JsonReaderException ex)
            {
                Logger.Error("[AcknowledgedException] [nothrow]", ex);
            }

            return isSuccess;
        }

        public bool TryDeserializeObject<T>(string value, out T result)
        {
            var isSuccess = false;
            // On failure the out value stays default(T), e.g. 0 for int or null for a class.
            result = default(T);

            try
            {
                result = JsonConvert.DeserializeObject<T>(value);
                isSuccess = true;
            }
            catch (JsonReaderException ex)
            {
                Logger.Error("[AcknowledgedException] [nothrow]", ex);
            }

            return isSuccess;
        }
    }
}
