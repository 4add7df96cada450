/*
 * Builds an eml file from an Outlook mail item by joining the message's original transport headers
 * with a body that MimeKit generates from the item's text, HTML and attachments. SaveToEmlFile
 * reads the headers through the MAPI property accessor, cleans them with
 * FromEml_ContentMinusRemover, then appends the MimeKit output. The file is written only if both
 * parts are non-empty. Attachments pass through a temporary folder that is recreated on each call
 * and removed afterwards. Any exception is logged and reported as false.
 */
using System;
using System.IO;
using System.Reflection;

using Common.FileSystem;
using Common.String;
using Logging.Api;
using Microsoft.Office.Interop.Outlook;
using MimeKit;

namespace PhishAlert.OP
{
    internal class MailItemToEml
    {
        public bool SaveToEmlFile(MailItem mailItem, string emlFilePath)
        {
            bool retVal = false;
            try
            {
                string fileContent = string.Empty;
                // The old file is deleted first, so that, when the delete succeeds, a false result
                // leaves no earlier eml at the path.
                new BestEffortFileManagement().TryDeleteFile(emlFilePath);
                bool try_to_get_file_content_from_header = false;
                object headerAsObject = mailItem.PropertyAccessor.GetProperty(MapiSchemaName.PR_TRANSPORT_MESSAGE_HEADERS_A);

                // When the property is not a non-empty string, nothing is written and false is
                // returned, which makes MailItemExporter fall back to msg.
                if ((headerAsObject is string) && (!string.IsNullOrEmpty(headerAsObject as string)))
                {
                    fileContent = (string)headerAsObject;
                    fileContent = new FromEml_ContentMinusRemover().RemoveContentMinus(fileContent);
                    // Trailing CR and LF characters are stripped and exactly one CRLF is added
                    // back. For example "Subject: x\r\n\r\n" becomes "Subject: x\r\n", and the
                    // generated body text follows directly.
                    fileContent = fileContent.TrimEnd(new char[] { '\r', '\n' });
                    fileContent += "\r\n";
                    try_to_get_file_content_from_header = true;
                }

                if (try_to_get_file_content_from_header)
                {
                    // The flag is reused: from here on it means the MimeKit body is also
                    // non-empty, which is the condition for writing the file.
                    try_to_get_file_content_from_header = false;

                    string fileContentFromBody = GetFileContentFromMimeKit(mailItem);
                    if (!string.IsNullOrEmpty(fileContentFromBody))
                    {
                        try_to_get_file_content_from_header = true;
                        fileContent += fileContentFromBody;
                    }
                }

                if (try_to_get_file_content_from_header)
                {
                    File.WriteAllText(emlFilePath, fileContent);
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds a MimeKit message holding the item's plain and HTML bodies plus copies of its
        /// attachments, and serializes it with CRLF line ends. It returns only the text after the
        /// MIME-Version line, so the new message's own top-level headers are dropped and the rest
        /// can follow the original transport headers.
        /// </summary>
        private string GetFileContentFromMimeKit(MailItem mailItem) // "Our own MimeKit format"
        {
            var msg = new MimeMessage();
            var bodyBuilder = new BodyBuilder();

            bodyBuilder.TextBody = mailItem.Body;
            bodyBuilder.HtmlBody = mailItem.HTMLBody;

            bool save_to_attachments_directory_done = false;
            string attachmentsDirectoryPath = string.Empty;

            // The folder is prepared on the first attachment only, so items without attachments
            // never touch the disk here.
            foreach (Attachment attachment in mailItem.Attachments)
            {
                // first: save each to file on disk

                if (!save_to_attachments_directory_done)
                {
                    save_to_attachments_directory_done = true;

                    attachmentsDirectoryPath = Path.Combine(Path.GetTempPath(), "31f6fff2-54de-4d0a-ae41-41f1d3d6b43a" + @"-files");
                    // A folder left over from an earlier call is removed before being recreated,
                    // so its stale files are not picked up.
                    new BestEffortFileManagement().TryDeleteDirectoryRecursive(attachmentsDirectoryPath, 10);

                    Directory.CreateDirectory(attachmentsDirectoryPath);

                    bool is_directory_created = Directory.Exists(attachmentsDirectoryPath);
                    if (!is_directory_created)
                    {
                        Logger.Error("Could not create directory for attachments '" + attachmentsDirectoryPath + "'.");
                    }
                }

                // If the folder could not be created, each attachment is skipped instead of the
                // export failing.
                if (Directory.Exists(attachmentsDirectoryPath))
                {
                    // GetFileName drops any directory part of the attachment's name, and a null
                    // name becomes empty. For example "..\x.exe" reduces to "x.exe" inside the
                    // folder, while an empty name resolves to the folder itself, fails
                    // IsDirectChildOf and is skipped with an error logged.
                    string attachmentFilePath = Path.GetFullPath(Path.Combine(attachmentsDirectoryPath, Path.GetFileName(attachment.FileName ?? string.Empty)));
                    if (!IsDirectChildOf(attachmentFilePath, attachmentsDirectoryPath))
                    {
                        Logger.Error("Attachment file name '" + attachment.FileName + "' does not resolve to a file in '" + attachmentsDirectoryPath + "'.");
                        continue;
                    }
                    attachment.SaveAsFile(attachmentFilePath);

                    bodyBuilder.Attachments.Add(attachmentFilePath);
                }
            }

            if (save_to_attachments_directory_done)
            {
                // Removes the temporary copies once the loop has handed every attachment to the
                // builder.
                new BestEffortFileManagement().TryDeleteDirectoryRecursive(attachmentsDirectoryPath, 10);
            }

            msg.Body = bodyBuilder.ToMessageBody();
            var memoryStream = new MemoryStream();
            // The Dos new-line format makes MimeKit write CRLF, which matches the CRLF used by the
            // header text and by the marker searched for below.
            msg.WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Dos }, memoryStream);
            memoryStream.Position = 0;
            string msgFileContent = new StreamReader(memoryStream).ReadToEnd();

            return new ExtractorFromString().GetStringAfter(msgFileContent, "MIME-Version: 1.0\r\n");
        }

        /// <summary>
        /// Returns true only when the path has a non-empty file name and its parent equals the
        /// given directory after normalization, ignoring trailing separators and letter case. A
        /// name that resolves into a subfolder or outside the folder returns false.
        /// </summary>
        private static bool IsDirectChildOf(string fullFilePath, string directoryPath)
        {
            string parent = Path.GetDirectoryName(fullFilePath);
            string directory = Path.GetFullPath(directoryPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return !string.IsNullOrEmpty(Path.GetFileName(fullFilePath))
                && parent != null
                && string.Equals(parent.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), directory, StringComparison.OrdinalIgnoreCase);
        }

        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
