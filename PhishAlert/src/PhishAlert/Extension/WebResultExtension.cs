using System;
using System.Net;
using Configuration.Structs;

namespace PhishAlert.Extension
{
    /// <summary>
    /// What the server said of a training (tnid) or simulated phishing (crid) id. A call that
    /// didn't reach the server says neither, so the report goes on as if no id were there.
    /// </summary>
    public static class WebResultExtension
    {
        public static bool IsValidTnid(this WebResult webResult)
        {
            return !webResult.IsError;
        }

        /// <summary>
        /// Only a refusal of the request itself (a 4xx status) says the id is invalid; a server
        /// error or a failed connection has no status of that kind.
        /// </summary>
        public static bool IsInvalidCridOrTnid(this WebResult webResult)
        {
            return webResult.IsError
                && Enum.TryParse(webResult.Status, out HttpStatusCode statusCode)
                && (int)statusCode >= 400 && (int)statusCode < 500;
        }
    }
}
