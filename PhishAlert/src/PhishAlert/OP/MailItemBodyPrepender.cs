/*
 * Builds the body of the outgoing report from the original mail or meeting item. The body can be
 * headed by a block naming the reporter, the chosen classification and the user's comment. The
 * configuration decides whether the original body is copied at all and supplies the labels used in
 * that block. EnrichMailItemBody converts a rich-text forward to HTML, then writes HTMLBody or
 * Body. It goes through the prepend helpers only when a classification is present.
 */
using Configuration.Structs;
using Logging.Api;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Web;

namespace PhishAlert.OP
{
    internal class MailItemBodyPrepender
    {
        private readonly PabInitializeJsonStruct pabInitializeJsonStruct;
        private readonly EmailClassificationAndComment emailClassificationAndComment;
        /// <summary>
        /// Text shown after the reporter label. It is used as given, and HTML-encoded only in the
        /// HTML block.
        /// </summary>
        private readonly string emailUserNameAndAddress;

        public MailItemBodyPrepender(PabInitializeJsonStruct pabInitializeJsonStruct, EmailClassificationAndComment emailClassificationAndComment, string emailUserNameAndAddress)
        {
            this.pabInitializeJsonStruct = pabInitializeJsonStruct;
            this.emailClassificationAndComment = emailClassificationAndComment;
            this.emailUserNameAndAddress = emailUserNameAndAddress;
        }

        /// <summary>
        /// The forward's body is replaced, not extended. With exclude_email_body_in_report set, the
        /// original body becomes an empty string, so the forward carries only the heading block, or
        /// nothing when no classification is set. Both helpers read
        /// EmailClassificationRadioButtonType_ForOurHttpsServer.Value, so they are called only
        /// after the null checks here.
        /// </summary>
        public void EnrichMailItemBody(ref Microsoft.Office.Interop.Outlook.MailItem forward, Microsoft.Office.Interop.Outlook.MailItem mailItem, Microsoft.Office.Interop.Outlook.MeetingItem meetingItem)
        {
            // Leaves the format test below with only HTML or plain text to choose between when the
            // forward starts as rich text.
            if (forward.BodyFormat == OlBodyFormat.olFormatRichText)
            {
                // https://github.com/SpamExperts/EmailSecurity-Connector-Resources/tree/master/Outlook/Outlook%20Versions%20Comparison#resulting-message-body
                forward.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML;
            }

            if (mailItem != null)
            {
                // Both forms are read up front; the forward's format decides below which one is
                // used.
                string mailBodyHTML = pabInitializeJsonStruct.exclude_email_body_in_report == true ? string.Empty : mailItem.HTMLBody;
                string mailBodyPlain = pabInitializeJsonStruct.exclude_email_body_in_report == true ? string.Empty : mailItem.Body;

                if (emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer != null)
                {
                    if (forward.BodyFormat == Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML)
                    {
                        forward.HTMLBody = PrependHtmlToEmailHtmlBody(mailBodyHTML);
                    }
                    else
                    {
                        forward.Body = PrependPlainTextToEmailPlainTextBody(mailBodyPlain);
                    }
                }
                else
                {
                    if (forward.BodyFormat == Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML)
                    {
                        forward.HTMLBody = mailBodyHTML;
                    }
                    else if (forward.BodyFormat == Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatPlain)
                    {
                        forward.Body = mailBodyPlain;
                    }
                }
            }
            else
            {
                // HTML mail to plaintext meetingitem message body gets expanded vertically (which in turn adds headers at the top of the email within it). Fixing this.
                forward.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML;

                // Holds the meeting's plain Body text, which is written through forward.Body after
                // the format has been forced to HTML.
                string meetingItemHTML = pabInitializeJsonStruct.exclude_email_body_in_report == true ? string.Empty : meetingItem.Body;

                if (emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer != null)
                {
                    forward.Body = PrependPlainTextToEmailPlainTextBody(meetingItemHTML);
                }
                else
                {
                    forward.Body = meetingItemHTML;
                }
            }
        }

        /// <summary>
        /// Produces, in order: the topline, a dashed line, and three "label: value" lines for
        /// reporter, disposition and comment. These are followed by another dashed line, a blank
        /// line, and then the untouched body. With an empty body, only this block is returned. The
        /// reporter line keeps a trailing space before its CRLF.
        /// </summary>
        internal string PrependPlainTextToEmailPlainTextBody(string plainTextBody)
        {
            string userComments = string.Format(
"{0}\r\n" +
"----------------------------------------\r\n" +
"{1}: {2} \r\n" +
"{3}: {4}\r\n" +
"{5}: {6}\r\n" +
"----------------------------------------\r\n" +
"\r\n",
pabInitializeJsonStruct.gamification_terms.user_comments_texts.email_body_texts.topline_comment,
pabInitializeJsonStruct.gamification_terms.user_comments_texts.email_body_texts.reporter_label,
emailUserNameAndAddress,
pabInitializeJsonStruct.gamification_terms.user_comments_texts.email_body_texts.disposition_label,
EmailClassificationRadioButtonType_Methods.ToStringForJson(emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer.Value),
pabInitializeJsonStruct.gamification_terms.user_comments_texts.email_body_texts.comment_label,
emailClassificationAndComment.Comment
            );

            return userComments + plainTextBody;
        }

        /// <summary>
        /// Places the same fields in two pre blocks separated by horizontal rules, followed by two
        /// line breaks. The whole div is inserted right after the '&gt;' that closes the first
        /// "&lt;body" found, ignoring case. Example: in
        /// "&lt;html&gt;&lt;body&gt;Hi&lt;/body&gt;&lt;/html&gt;", "&lt;body" is at index 6 and its
        /// '&gt;' at 11, so the div lands at 12, before "Hi". Without "&lt;body" or a following
        /// '&gt;', the div is put in front of the whole string.
        /// </summary>
        internal string PrependHtmlToEmailHtmlBody(string htmlBody)
        {
            string result = htmlBody;

            string htmlLinesToInsert = string.Format(@"<div>
<pre style=""font-family:Tahoma,Helvetica,Verdana,Segoe,sans-serif; font-size:small;"">{0}</pre>
<hr>
<pre style=""font-family:Tahoma,Helvetica,Verdana,Segoe,sans-serif; font-size:small;""><b>{1}: </b>{2} <br><b>{3}: </b>{4}<br><b>{5}: </b>{6}</pre>
<hr>
<br>
<br>
</div>
",
HttpUtility.HtmlEncode(pabInitializeJsonStruct.gamification_terms.user_comments_texts.email_body_texts.topline_comment),
HttpUtility.HtmlEncode(pabInitializeJsonStruct.gamification_terms.user_comments_texts.email_body_texts.reporter_label),
HttpUtility.HtmlEncode(emailUserNameAndAddress),
HttpUtility.HtmlEncode(pabInitializeJsonStruct.gamification_terms.user_comments_texts.email_body_texts.disposition_label),
EmailClassificationRadioButtonType_Methods.ToStringForJson(emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer.Value),
HttpUtility.HtmlEncode(pabInitializeJsonStruct.gamification_terms.user_comments_texts.email_body_texts.comment_label),
HttpUtility.HtmlEncode(emailClassificationAndComment.Comment)
);


            result = htmlLinesToInsert + htmlBody;
            int firstInsertionIndex_AfterBodyHtml = htmlBody.IndexOf("<body", StringComparison.InvariantCultureIgnoreCase);
            if (firstInsertionIndex_AfterBodyHtml >= 0)
            {
                // Searching from the "<body" position skips any attributes. For example, "<body
                // class=x>" gets the div after that tag's closing '>'.
                int secondInsertionIndex_AfterHtmlClosingArrow = htmlBody.IndexOf(">", firstInsertionIndex_AfterBodyHtml, StringComparison.InvariantCultureIgnoreCase);
                if (secondInsertionIndex_AfterHtmlClosingArrow >= 0)
                {
                    result = htmlBody.Insert(secondInsertionIndex_AfterHtmlClosingArrow + ">".Length, htmlLinesToInsert);
                }
            }

            return result;
        }
    }
}
