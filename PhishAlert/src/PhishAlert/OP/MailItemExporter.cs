/*
 * Exports an Outlook mail or meeting item to a temporary file and returns that file's path, or an
 * empty string when the export fails. An eml file is tried first when that format is preferred and
 * a mail item exists. Otherwise, or if that attempt fails, the item is saved as a Unicode msg.
 * Both paths come from PhishAlertIocpFileName, so they differ only by extension.
 */
using System;
using System.Reflection;

using Configuration.Structs;
using Logging.Api;
using Logging.Shared;
using Microsoft.Office.Interop.Outlook;

namespace PhishAlert.OP
{
    internal class MailItemExporter
    {
        public string ExportToEmlOrMsg_GetFilePath(MailItem mailItem, MeetingItem meetingItem, EmailFormat_Json preferred_emailFormat_Json)
        {
            Logger.Debug(">>");
            string retVal = string.Empty;
            try
            {
                string msgFilePath = new PhishAlertIocpFileName().GetFilePath(EmailFormat_Json.msg.ToString());
                new Common.FileSystem.BestEffortFileManagement().TryDeleteFile(msgFilePath);
                bool try_save_as_msg = true;
                // Meeting items never take the eml route. When mailItem is null the msg branch
                // saves meetingItem instead, so one of the two must be non-null.
                if ((preferred_emailFormat_Json == EmailFormat_Json.eml) && (mailItem != null))
                {
                    string emlFilePath = new PhishAlertIocpFileName().GetFilePath(EmailFormat_Json.eml.ToString());
                    if (new MailItemToEml().SaveToEmlFile(mailItem, emlFilePath))
                    {
                        retVal = emlFilePath;
                        try_save_as_msg = false;
                        new Common.FileSystem.BestEffortFileManagement().TryDeleteFile(msgFilePath);
                    }
                }
                if (try_save_as_msg)
                {
                    if (mailItem != null)
                    {
                        mailItem.SaveAs(msgFilePath, OlSaveAsType.olMSGUnicode);
                    }
                    else
                    {
                        meetingItem.SaveAs(msgFilePath, OlSaveAsType.olMSGUnicode);
                    }
                    retVal = msgFilePath;
                }
                return retVal;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // retVal is still empty if the failure came before a path was set, and
                // ReporterToOurHttpsServer treats that as an export error and sends nothing.
                return retVal;                                                      // Forwarding as attachment that failed to export will be mitigated in another way.
            }
        }

        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
