// Stand-in for Outlook's MailItem (and its PropertyAccessor), with only the members the add-in
// calls. A received mail is read from an .eml file (OutlookItem.Load); a new one (Forward,
// Items.Add, ForwardAsVcal) lives in memory until Send writes it to the Outbox folder as an .eml.

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using MimeKit;

namespace OutlookHost
{
    [InteropInterface("Microsoft.Office.Interop.Outlook.MailItem")]
    public class OutlookMailItem : OutlookItem
    {
        // OlBodyFormat values.
        private const int FormatPlain = 1;
        private const int FormatHtml = 2;

        // The text and HTML bodies are kept side by side, as Outlook keeps both renderings.
        private string body = string.Empty;
        private string htmlBody = string.Empty;

        /// <summary>A new, unsent item, as Items.Add and Forward make.</summary>
        protected OutlookMailItem(OutlookNameSpace session, OutlookFolder parent)
            : base(session, parent)
        {
            // Outlook's default format for new mail.
            BodyFormat = FormatHtml;
            Attachments = InteropBridge.New<OutlookAttachments>();
            PropertyAccessor = InteropBridge.New<OutlookPropertyAccessor>((string)null);
        }

        protected override void Read(MimeMessage message)
        {
            To = string.Join("; ", message.To.Mailboxes.Select(m => m.Address));
            BodyFormat = message.HtmlBody != null ? FormatHtml : FormatPlain;
            body = message.TextBody ?? TextFromHtml(message.HtmlBody ?? string.Empty);
            htmlBody = message.HtmlBody ?? HtmlFromText(body);
            foreach (MimeEntity entity in message.Attachments)
            {
                Attachments.AddAttachment(AttachmentName(entity), EntityBytes(entity));
            }
        }

        /// <summary>
        /// OlObjectClass.olMail (43). Not in the interface: the add-in reads it through reflection
        /// (OutlookReflection.GetObjectClass) and unboxes it as its OlObjectClass.
        /// </summary>
        public object Class => InteropBridge.EnumValue("Microsoft.Office.Interop.Outlook.OlObjectClass", 43);

        public OutlookAttachments Attachments { get; }

        public string Body
        {
            get
            {
                return body;
            }
            set
            {
                body = value ?? string.Empty;
                // Outlook rebuilds the HTML of an HTML item from the new text.
                if (BodyFormat == FormatHtml)
                {
                    htmlBody = HtmlFromText(body);
                }
            }
        }

        public string HTMLBody
        {
            get
            {
                return htmlBody;
            }
            set
            {
                // Setting HTML makes an HTML item, and Outlook derives the text from it.
                htmlBody = value ?? string.Empty;
                BodyFormat = FormatHtml;
                body = TextFromHtml(htmlBody);
            }
        }

        public string BCC { get; set; } = string.Empty;

        public string To { get; set; } = string.Empty;

        public bool DeleteAfterSubmit { get; set; }

        /// <summary>OlBodyFormat: 1 plain, 2 HTML, 3 rich text.</summary>
        public int BodyFormat { get; set; }

        public object SendUsingAccount => session.Account;

        /// <summary>There is no window to show; the host only says what Outlook would show.</summary>
        public void Display(object Modal)
        {
            Console.WriteLine("Outlook: would display the mail '" + Subject + "' (To '" + To + "') in an inspector window.");
        }

        /// <summary>A new item with the original's subject, body and attachments and no recipients.</summary>
        public object Forward()
        {
            var forward = InteropBridge.New<OutlookMailItem>(session, parent);
            forward.Subject = "FW: " + Subject;
            forward.BodyFormat = BodyFormat;
            string quote = "From: " + SenderName + "\r\nSubject: " + Subject;
            if (BodyFormat == FormatHtml)
            {
                forward.HTMLBody = "<div>-----Original Message-----<br>" + WebUtility.HtmlEncode(quote).Replace("\r\n", "<br>") + "</div>" + htmlBody;
            }
            else
            {
                forward.Body = "-----Original Message-----\r\n" + quote + "\r\n\r\n" + body;
            }
            foreach (OutlookAttachment attachment in Attachments)
            {
                forward.Attachments.AddAttachment(attachment.FileName, attachment.Content);
            }
            return forward;
        }

        /// <summary>Writes the mail as an .eml into the Outbox folder, as sending it does.</summary>
        public void Send()
        {
            if (string.IsNullOrWhiteSpace(To) && string.IsNullOrWhiteSpace(BCC))
            {
                // Outlook refuses to send a mail without recipients.
                throw new COMException("There must be at least one name or contact group in the To, Cc, or Bcc box.");
            }
            string target = Path.Combine(session.OutboxPath, NewFileName());
            File.WriteAllBytes(target, ToMime());
            Sent = true;
            Console.WriteLine("Outlook: sent the mail '" + Subject + "' (" + target + ").");
        }

        /// <summary>The received mail's own file, or the new item built as MIME.</summary>
        protected override byte[] ToMime()
        {
            if (filePath != null)
            {
                return base.ToMime();
            }
            var message = new MimeMessage();
            message.From.Add(new MailboxAddress(session.UserName, session.UserAddress));
            AddAddresses(message.To, To);
            AddAddresses(message.Bcc, BCC);
            message.Subject = Subject;
            var builder = new BodyBuilder { TextBody = body };
            if (BodyFormat == FormatHtml)
            {
                builder.HtmlBody = htmlBody;
            }
            foreach (OutlookAttachment attachment in Attachments)
            {
                builder.Attachments.Add(attachment.FileName, attachment.Content);
            }
            message.Body = builder.ToMessageBody();
            using (var stream = new MemoryStream())
            {
                message.WriteTo(stream);
                return stream.ToArray();
            }
        }

        // Outlook's address fields are lists separated by semicolons.
        private static void AddAddresses(InternetAddressList list, string addresses)
        {
            foreach (string address in (addresses ?? string.Empty).Split(';', ',').Select(a => a.Trim()).Where(a => a.Length > 0))
            {
                list.Add(MailboxAddress.Parse(address));
            }
        }

        private static string AttachmentName(MimeEntity entity)
        {
            if (entity is MessagePart messagePart)
            {
                return (messagePart.Message?.Subject ?? "message") + ".eml";
            }
            return ((MimePart)entity).FileName ?? "attachment";
        }

        private static byte[] EntityBytes(MimeEntity entity)
        {
            using (var stream = new MemoryStream())
            {
                if (entity is MessagePart messagePart)
                {
                    messagePart.Message.WriteTo(stream);
                }
                else
                {
                    ((MimePart)entity).Content.DecodeTo(stream);
                }
                return stream.ToArray();
            }
        }

        private static string HtmlFromText(string text)
        {
            return "<html><body><pre>" + WebUtility.HtmlEncode(text) + "</pre></body></html>";
        }

        private static string TextFromHtml(string html)
        {
            string text = Regex.Replace(html, @"<(head|style|script)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<br\s*/?>|</p>|</div>", "\r\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty));
            // The markup's own line breaks leave runs of empty lines; one empty line is enough.
            return Regex.Replace(text, @"(\r?\n[ \t]*){3,}", "\r\n\r\n").Trim();
        }
    }

    /// <summary>Stand-in for Outlook's PropertyAccessor: only the transport headers property.</summary>
    [InteropInterface("Microsoft.Office.Interop.Outlook.PropertyAccessor")]
    public class OutlookPropertyAccessor
    {
        // PR_TRANSPORT_MESSAGE_HEADERS, as the 8-bit (001E) and the Unicode (001F) property tag.
        private const string TransportHeadersTag = "http://schemas.microsoft.com/mapi/proptag/0x007D";
        // MAPI_E_NOT_FOUND: Outlook throws it for a property the item does not have.
        private const int MapiENotFound = unchecked((int)0x8004010F);

        private readonly string transportHeaders;

        protected OutlookPropertyAccessor(string transportHeaders)
        {
            this.transportHeaders = transportHeaders;
        }

        public object GetProperty(string SchemaName)
        {
            bool isHeaders = SchemaName != null && SchemaName.StartsWith(TransportHeadersTag, StringComparison.OrdinalIgnoreCase)
                && (SchemaName.EndsWith("001E", StringComparison.OrdinalIgnoreCase) || SchemaName.EndsWith("001F", StringComparison.OrdinalIgnoreCase));
            if (isHeaders && transportHeaders != null)
            {
                return transportHeaders;
            }
            throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.", MapiENotFound);
        }
    }
}
