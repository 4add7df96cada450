/*
 * Appends the original message's transport headers below the body of the outgoing forward when the
 * configuration's include_headers_in_email_body flag is set. EnrichMailItemBody picks the HTML or
 * plain-text helper based on the forward's body format. Meeting items get the separator with no
 * headers.
 */
using Configuration.Structs;
using Logging.Api;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Web;

namespace PhishAlert.OP
{
    internal class MailItemBodyPostpender
    {
        private readonly PabInitializeJsonStruct pabInitializeJsonStruct;

        public MailItemBodyPostpender(PabInitializeJsonStruct pabInitializeJsonStruct)
        {
            this.pabInitializeJsonStruct = pabInitializeJsonStruct;
        }

        /// <summary>
        /// forward is passed by ref, but only its properties are changed and the reference itself
        /// is never reassigned. Headers come from EmailHeadersAsTextGetter and may be empty, in
        /// which case only the separator is added.
        /// </summary>
        public void EnrichMailItemBody(ref Microsoft.Office.Interop.Outlook.MailItem forward, Microsoft.Office.Interop.Outlook.MailItem mailItem, Microsoft.Office.Interop.Outlook.MeetingItem meetingItem)
        {
            if (pabInitializeJsonStruct.include_headers_in_email_body == true)
            {
                if (mailItem != null)
                {
                    // Only available in Outlook 2013 and newer.
                    string originalEmail_EmailHeaders = new EmailHeadersAsTextGetter().GetEmailHeadersAsText(mailItem);

                    if (forward.BodyFormat == OlBodyFormat.olFormatHTML)
                    {
                        forward.HTMLBody = PostpendHtmlToEmailHtmlBody(forward.HTMLBody, originalEmail_EmailHeaders);
                    }
                    else
                    {
                        forward.Body = PostpendPlainTextToEmailPlainTextBody(forward.Body, originalEmail_EmailHeaders);
                    }
                }
                else
                {
                    // HTML mail to plaintext meetingitem message body gets expanded vertically (which in turn adds headers at the top of the email within it). Fixing this.
                    forward.BodyFormat = OlBodyFormat.olFormatHTML;
                    // No headers are read for meeting items, so only the blank lines and the
                    // dashed line are appended.
                    forward.Body = PostpendPlainTextToEmailPlainTextBody(forward.Body, string.Empty);
                }
            }
        }

        internal string PostpendPlainTextToEmailPlainTextBody(string plainTextBody, string originalEmail_EmailHeaders)
        {
            string result = string.Empty;

            // Example: body "Hi" with headers "X: 1" becomes "Hi", then two CRLFs, a dashed line
            // ending in CRLF, then "X: 1".
            string postpendedText = "\r\n\r\n" + "----------------------------------------\r\n" + originalEmail_EmailHeaders;

            result = plainTextBody + postpendedText;

            return result;
        }

        /// <summary>
        /// Headers are HTML-encoded into a pre block and inserted just before the first
        /// "&lt;/body&gt;" found, ignoring case; without one, the block is appended at the end.
        /// Example: in "&lt;html&gt;&lt;body&gt;Hi&lt;/body&gt;&lt;/html&gt;", "&lt;/body&gt;" is
        /// at index 14, giving "&lt;html&gt;&lt;body&gt;Hi", then the block, then
        /// "&lt;/body&gt;&lt;/html&gt;".
        /// </summary>
        internal string PostpendHtmlToEmailHtmlBody(string htmlBody, string originalEmail_EmailHeaders)
        {
            string result = htmlBody;

            string textToInsert = string.Format(@"<div>
<br>
<br>
<hr>
<pre style=""font-family:Tahoma,Helvetica,Verdana,Segoe,sans-serif; font-size:small;"">{0}</pre>
</div>
", HttpUtility.HtmlEncode(originalEmail_EmailHeaders));


            result = htmlBody + textToInsert;
            int insertionIdx = htmlBody.IndexOf("</body>", StringComparison.InvariantCultureIgnoreCase);
            if (insertionIdx >= 0)
            {
                result = htmlBody.Insert(insertionIdx, textToInsert);
            }

            return result;
        }
    }
}
