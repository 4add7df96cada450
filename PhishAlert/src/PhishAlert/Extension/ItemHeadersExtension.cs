using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Logging.Api;
using Microsoft.Office.Interop.Outlook;
using PhishAlert.OP;

namespace PhishAlert.Extension
{
    /// <summary>
    /// The transport headers of a received item (PR_TRANSPORT_MESSAGE_HEADERS), and the values of
    /// one header in them, which carry the ids of simulated phishing and training mails.
    /// </summary>
    public static class ItemHeadersExtension
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <returns>Empty when the item has no transport headers, such as one never sent.</returns>
        public static string HeaderString(this MailItem mailItem)
        {
            return new EmailHeadersAsTextGetter().GetEmailHeadersAsText(mailItem);
        }

        /// <returns>Empty when the item has no transport headers, such as one never sent.</returns>
        public static string HeaderString(this MeetingItem meetingItem)
        {
            try
            {
                return meetingItem.PropertyAccessor.GetProperty(MapiSchemaName.PR_TRANSPORT_MESSAGE_HEADERS_A) as string ?? string.Empty;
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
                return string.Empty;
            }
        }

        public static string[] Headers(this MailItem mailItem, string name)
        {
            return GetHeaderValues(mailItem.HeaderString(), name);
        }

        public static string[] Headers(this MeetingItem meetingItem, string name)
        {
            return GetHeaderValues(meetingItem.HeaderString(), name);
        }

        /// <summary>
        /// Every value of the header, in order; names match without regard to case, and a value
        /// folded over several lines (RFC 5322) is joined again.
        /// </summary>
        internal static string[] GetHeaderValues(string headerString, string name)
        {
            var values = new List<string>();
            string currentName = null;
            string currentValue = null;

            using (var reader = new StringReader(headerString ?? string.Empty))
            {
                for (var line = reader.ReadLine(); ; line = reader.ReadLine())
                {
                    if (line != null && currentName != null && line.Length > 0 && (line[0] == ' ' || line[0] == '\t'))
                    {
                        currentValue += " " + line.Trim();
                        continue;
                    }

                    if (currentName != null && string.Equals(currentName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        values.Add(currentValue.Trim());
                    }

                    // An empty line ends the header block; anything after it is the body.
                    if (string.IsNullOrEmpty(line))
                    {
                        break;
                    }

                    var indexOfColon = line.IndexOf(':');
                    currentName = indexOfColon > 0 ? line.Substring(0, indexOfColon).Trim() : null;
                    currentValue = indexOfColon > 0 ? line.Substring(indexOfColon + 1) : null;
                }
            }

            return values.ToArray();
        }
    }
}
