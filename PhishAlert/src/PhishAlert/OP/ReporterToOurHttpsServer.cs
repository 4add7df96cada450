/*
 * Forwards a reported mail or meeting item to report addresses. An exported copy of the original
 * is attached, plus a JSON file of the user's comments when a classification was chosen.
 * ReportIfNeeded creates the forward, works out To and BCC from the cached setting, and hands off
 * to ContinueSendingEmailToOurHttpsServer. That method fills in the forward, exports the original
 * through MailItemExporter, attaches the files, sends and cleans up. Failures show a dialog or
 * message box and return false.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using Common.FileSystem;
using Common.Hwnd;
using Configuration.Structs;
using Internationalization;
using SelraNor.NonAutoupdate;
using Logging.Api;
using Microsoft.Office.Interop.Outlook;

namespace PhishAlert.OP
{
    internal class ReporterToOurHttpsServer
    {
        /// <summary>
        /// Owner window for the error dialog shown when no forward can be created.
        /// </summary>
        private readonly IntPtr activeWindowHwnd;
        /// <summary>
        /// The code tests mailItem first and otherwise dereferences meetingItem, so the two must
        /// not both be null.
        /// </summary>
        private readonly MailItem mailItem;
        private readonly MeetingItem meetingItem;

        public ReporterToOurHttpsServer(IntPtr activeWindowHwnd, MailItem mailItem, MeetingItem meetingItem)
        {
            this.activeWindowHwnd = activeWindowHwnd;
            this.mailItem = mailItem;
            this.meetingItem = meetingItem;
        }

        /// <summary>
        /// Returns true both when the report was sent and when no To address was found; the caller
        /// tells these apart with noEmailAddresses. False means the forward could not be created or
        /// sending failed, and an error has already been shown.
        /// </summary>
        public bool ReportIfNeeded(EmailClassificationAndComment emailClassificationAndComment, string emailUserNameAndAddress, ReportNonSimulated_ForwardInfo forwardInfo, out bool noEmailAddresses)
        {
            bool retVal = false;
            noEmailAddresses = false;

            MailItem finalEmail = null;
            if (mailItem != null)
            {
                finalEmail = mailItem.Forward();
            }
            else
            {
                // Meeting items are forwarded as vCalendar through their associated appointment.
                // The false argument is Outlook's AddToCalendar flag.
                finalEmail = meetingItem.GetAssociatedAppointment(false).ForwardAsVcal();
            }

            if (finalEmail == null)
            {
                var dialogForm = new ErrorDialog(new I18n().Get(StringID.ErrorDialog_Message),
                    new I18n().Get(StringID.ErrorDialog_Description));
                dialogForm.ShowDialog(new HwndToIWin32WindowConversion().ToIWin32Window(activeWindowHwnd));
                return retVal;
            }

            // To and BCC come from the forward info, the cached initialization settings and the
            // classification. An empty To skips sending entirely.
            new ToAndBccComputer().GetToAndBcc(
                forwardInfo,
                PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct,
                emailClassificationAndComment,
                out string toEmailAddress, out string bccEmailAddress);

            if (string.IsNullOrEmpty(toEmailAddress))
            {
                noEmailAddresses = true;
            }
            else
            {
                if (!ContinueSendingEmailToOurHttpsServer(finalEmail, toEmailAddress, bccEmailAddress, mailItem, meetingItem,
                        emailClassificationAndComment, emailUserNameAndAddress, forwardInfo))
                {
                    return retVal;
                }
            }

            retVal = true;
            return retVal;
        }

        private bool ContinueSendingEmailToOurHttpsServer(MailItem finalEmail, string emailTo, string emailBcc, MailItem mailItem, MeetingItem meetingItem, EmailClassificationAndComment emailClassificationAndComment,
            string emailUserNameAndAddress, ReportNonSimulated_ForwardInfo forwardInfo)
        {
            bool retVal = true;

            finalEmail.To = emailTo;
            if (!string.IsNullOrEmpty(emailBcc))
            {
                finalEmail.BCC = emailBcc;
            }

            // The subject is the prefix from forwardInfo followed by the original subject, taken
            // from the meeting item when there is one.
            string originalMailSubject = (meetingItem != null ? meetingItem.Subject : mailItem.Subject);
            finalEmail.Subject = forwardInfo.SubjectPrefix + originalMailSubject;

            // Body enrichment runs only for mail items, so forwarded meetings go out with the body
            // that ForwardAsVcal produced.
            if (mailItem != null)
            {
                new MailItemBodyPrepender(PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct, emailClassificationAndComment, emailUserNameAndAddress).EnrichMailItemBody(ref finalEmail, mailItem, meetingItem);
                new MailItemBodyPostpender(PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct).EnrichMailItemBody(ref finalEmail, mailItem, meetingItem);
            }

            // The export format comes from the email_format setting string.
            string exportFilePath = new MailItemExporter().ExportToEmlOrMsg_GetFilePath(mailItem, meetingItem, Configuration.Structs.EmailFormat_Json_Methods.FromString(PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.email_format));
            if (string.IsNullOrEmpty(exportFilePath))
            {
                new ErrorMessageBox().Show(new I18n().Get(StringID.ErrorExportingToEmlOrMsg));
                return false;
            }

            string userCommentsJsonFilePath = null;
            Attachments attachments = null;
            try
            {
                // Outlook collections are 1-based, so removing index 1 until Count reaches zero
                // clears whatever the forward copied from the original.
                while (finalEmail.Attachments.Count > 0)
                {
                    finalEmail.Attachments.Remove(1);           // remove any attachments
                }

                attachments = finalEmail.Attachments;

                string exportFileName = Path.GetFileName(exportFilePath);
                // Each file is added by value at position 1, with its own file name as the display
                // name.
                attachments.Add(exportFilePath, OlAttachmentType.olByValue, 1, exportFileName);

                // The comments file is added only when a classification value exists, because
                // GetFileContent reads .Value.
                if (emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer != null)
                {
                    userCommentsJsonFilePath = new BestEffortFileCreator().TryCreateFile_GetFilePath(UserCommentsJsonFile.FileName, new UserCommentsJsonFile().GetFileContent(emailClassificationAndComment));
                    attachments.Add(userCommentsJsonFilePath, OlAttachmentType.olByValue, 1, UserCommentsJsonFile.FileName);
                }

                finalEmail.Send();

                Marshal.ReleaseComObject(attachments);
                // Set to null after release so the catch block cannot release it a second time if
                // Send has already succeeded.
                attachments = null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                if (attachments != null)
                {
                    Marshal.ReleaseComObject(attachments);
                }

                new MessageBoxForException().ShowMessageBox_SendError(ex);
                // After a send error the forward is shown to the user. The temporary files stay on
                // disk because this path returns before the deletion below.
                finalEmail.Display();
                return false;
            }

            Marshal.ReleaseComObject(finalEmail);
            finalEmail = null;

            // The export and comments files are deleted, best effort, only after a successful
            // send.
            new BestEffortFileManagement().TryDeleteFile(exportFilePath);
            if (!string.IsNullOrEmpty(userCommentsJsonFilePath))
            {
                new BestEffortFileManagement().TryDeleteFile(userCommentsJsonFilePath);
            }

            return retVal;
        }

        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
