// Part of the stand-in Outlook: what its mail items and meeting items share. A received item is
// read from an .eml file with MimeKit; it keeps that file, which Delete moves to DeletedItems.

using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MimeKit;

namespace OutlookHost
{
    public abstract class OutlookItem
    {
        protected readonly OutlookNameSpace session;
        protected readonly OutlookFolder parent;
        // The .eml the item was read from (in the Inbox folder on disk); null for a new item.
        protected string filePath;

        protected OutlookItem(OutlookNameSpace session, OutlookFolder parent)
        {
            this.session = session;
            this.parent = parent;
        }

        public object Session => session;

        public object Parent => parent;

        public string Subject { get; set; } = string.Empty;

        public string SenderName { get; private set; } = string.Empty;

        public bool Sent { get; protected set; }

        public OutlookPropertyAccessor PropertyAccessor { get; protected set; }

        /// <summary>
        /// A received item, read from an .eml file: a meeting item when its body holds a meeting
        /// request (a text/calendar part with METHOD:REQUEST), else a mail item.
        /// </summary>
        public static OutlookItem Load(OutlookNameSpace session, OutlookFolder parent, string emlPath)
        {
            MimeMessage message = MimeMessage.Load(emlPath);
            TextPart request = message.BodyParts.OfType<TextPart>().FirstOrDefault(p => !p.IsAttachment && p.ContentType.IsMimeType("text", "calendar")
                && Regex.IsMatch(p.Text, @"^METHOD:REQUEST\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase));
            OutlookItem item = request != null ? (OutlookItem)InteropBridge.New<OutlookMeetingItem>(session, parent, request.Text) : InteropBridge.New<OutlookMailItem>(session, parent);
            item.filePath = emlPath;
            item.Sent = true;
            item.Subject = message.Subject ?? string.Empty;
            MailboxAddress from = message.From.Mailboxes.FirstOrDefault();
            item.SenderName = from == null ? string.Empty : (string.IsNullOrEmpty(from.Name) ? from.Address : from.Name);
            item.PropertyAccessor = InteropBridge.New<OutlookPropertyAccessor>(TransportHeaders(File.ReadAllText(emlPath)));
            item.Read(message);
            return item;
        }

        /// <summary>Moves the item to Deleted Items: its .eml goes to the DeletedItems folder.</summary>
        public void Delete()
        {
            string target = Path.Combine(session.DeletedItemsPath, filePath != null ? Path.GetFileName(filePath) : NewFileName());
            if (filePath != null)
            {
                File.Copy(filePath, target, true);
                File.Delete(filePath);
                filePath = target;
            }
            else
            {
                File.WriteAllBytes(target, ToMime());
            }
            parent.Remove(this);
            Console.WriteLine("Outlook: moved the mail '" + Subject + "' to Deleted Items (" + target + ").");
        }

        /// <summary>
        /// Writes the item's MIME to Path, whatever Type asks for: no .msg writer here, so olMSG,
        /// olMSGUnicode and olRFC822 all give plain MIME.
        /// </summary>
        public void SaveAs(string Path, object Type)
        {
            File.WriteAllBytes(Path, ToMime());
        }

        /// <summary>Takes from the received message what only this kind of item holds.</summary>
        protected abstract void Read(MimeMessage message);

        /// <summary>The received item's own file; a kind of item that can be new builds its MIME.</summary>
        protected virtual byte[] ToMime()
        {
            return File.ReadAllBytes(filePath);
        }

        protected static string NewFileName()
        {
            return DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".eml";
        }

        /// <summary>
        /// The header block of the .eml with CRLF line ends, as PR_TRANSPORT_MESSAGE_HEADERS holds
        /// it. A mail without a Received: header never crossed a mail server (a draft, a message
        /// saved locally), and Outlook has no transport headers for such an item: null.
        /// </summary>
        private static string TransportHeaders(string eml)
        {
            string text = eml.Replace("\r\n", "\n");
            int end = text.IndexOf("\n\n", StringComparison.Ordinal);
            string headers = (end < 0 ? text : text.Substring(0, end + 1)).Replace("\n", "\r\n");
            bool received = Regex.IsMatch(headers, @"^Received:", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return received ? headers + "\r\n" : null;
        }
    }
}
