// Stand-in for Outlook's Attachments and Attachment, with only the members the add-in calls:
// the attachments of a mail item, held in memory as file name and content.

using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace OutlookHost
{
    [InteropInterface("Microsoft.Office.Interop.Outlook.Attachments")]
    public class OutlookAttachments : IEnumerable
    {
        private readonly List<OutlookAttachment> attachments = new List<OutlookAttachment>();

        protected OutlookAttachments()
        {
        }

        public int Count => attachments.Count;

        /// <summary>
        /// Attaches the file at Source (a path, as the add-in passes it) by value. Outlook names the
        /// attachment after the file; Position only places it in a rich-text body, so it is not kept.
        /// </summary>
        public object Add(object Source, object Type, object Position, object DisplayName)
        {
            string path = (string)Source;
            return AddAttachment(Path.GetFileName(path), File.ReadAllBytes(path));
        }

        /// <summary>Index is one-based, as in Outlook.</summary>
        public void Remove(int Index)
        {
            attachments.RemoveAt(Index - 1);
        }

        public IEnumerator GetEnumerator()
        {
            // A copy, so a caller may remove while it enumerates.
            return new List<OutlookAttachment>(attachments).GetEnumerator();
        }

        internal OutlookAttachment AddAttachment(string fileName, byte[] content)
        {
            var attachment = InteropBridge.New<OutlookAttachment>(fileName, content);
            attachments.Add(attachment);
            return attachment;
        }
    }

    [InteropInterface("Microsoft.Office.Interop.Outlook.Attachment")]
    public class OutlookAttachment
    {
        protected OutlookAttachment(string fileName, byte[] content)
        {
            FileName = fileName;
            Content = content;
        }

        public string FileName { get; }

        internal byte[] Content { get; }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, Content);
        }
    }
}
