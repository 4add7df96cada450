/*
 * Reads a mail item's raw transport headers through its PropertyAccessor and returns them as text.
 * It returns an empty string when the value isn't a non-empty string or when the read throws, and
 * it logs any error.
 */
using Logging.Api;
using System;
using System.Reflection;

namespace PhishAlert.OP
{
    internal class EmailHeadersAsTextGetter
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public string GetEmailHeadersAsText(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            // Only accessible when using Outlook 2013 and newer.
            string originalEmail_EmailHeaders = string.Empty;

            try
            {
                // A missing property and a non-string value both end in the empty default.
                object office2013AndNewer_EmailHeaderValue = mailItem.PropertyAccessor.GetProperty(MapiSchemaName.PR_TRANSPORT_MESSAGE_HEADERS_A);
                if (office2013AndNewer_EmailHeaderValue is string && string.IsNullOrEmpty(office2013AndNewer_EmailHeaderValue as string) == false)
                {
                    originalEmail_EmailHeaders = (string)office2013AndNewer_EmailHeaderValue;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return originalEmail_EmailHeaders;
        }
    }
}
