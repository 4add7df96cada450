/*
 * Sends a reported mail or meeting item to the Microsoft 365 reporting address held in the
 * settings, as a new message that carries the item exported to an EML or MSG file. ReportIfNeeded
 * is the entry point: it checks IsM365Enabled against the injected settings and only then calls
 * Report. Report builds the outgoing message in the item's folder, falling back to an ordinary
 * forward or a vCalendar forward. It then sets recipient and subject, swaps every attachment for
 * the exported file, clears the body and sends. The constructor's mailItem takes precedence over
 * meetingItem when the message is built, while GetEmailSubject prefers the meeting's subject.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Common.Hwnd;
using Logging.Api;

namespace PhishAlert.OP
{
    class ReporterToM365
    {

        private static readonly Logging.Api.ILogger Logger = Logging.Api.LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Owner window for every dialog Report shows.
        /// </summary>
        private readonly nint activeWindowHwnd;
        private readonly Configuration.Structs.PhishAlertSetting phishAlertSetting;
        /// <summary>
        /// One of mailItem and meetingItem is expected to be non-null; Report uses mailItem when it
        /// is set and meetingItem otherwise.
        /// </summary>
        private readonly MailItem mailItem;
        private readonly MeetingItem meetingItem;

        public ReporterToM365(nint activeWindowHwnd, Configuration.Structs.PhishAlertSetting phishAlertSetting, MailItem mailItem, MeetingItem meetingItem)
        {
            this.activeWindowHwnd = activeWindowHwnd;
            this.phishAlertSetting = phishAlertSetting;
            this.mailItem = mailItem;
            this.meetingItem = meetingItem;
        }

        public static bool IsM365Enabled(Configuration.Structs.PabInitializeJsonStruct pabInitializeJsonStruct)
        {
            // True only when sending to Microsoft is switched on and the forward address has a
            // non-blank character; the IsNullOrEmpty check keeps Trim from running on null. For
            // example, an address of three spaces passes that check, trims to empty and gives
            // false.
            return pabInitializeJsonStruct.send_to_microsoft_addin && !string.IsNullOrEmpty(pabInitializeJsonStruct.email_forward_microsoft_addin) && !string.IsNullOrEmpty(pabInitializeJsonStruct.email_forward_microsoft_addin.Trim());
        }

        public bool ReportIfNeeded(EmailClassificationAndComment emailClassificationAndComment, string emailUserNameAndAddress, out bool isM365Enabled)
        {
            // Starts true so that a disabled M365 path counts as success and the caller goes on;
            // the isM365Enabled out value tells the two cases apart.
            var isSuccessful = true;
            isM365Enabled = false;
            // M365
            if (IsM365Enabled(phishAlertSetting.pabInitializeJsonStruct))
            {
                isM365Enabled = true;
                isSuccessful = Report(emailClassificationAndComment, emailUserNameAndAddress);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Returns true only once the report was sent; the early error exits and any exception
        /// give false.
        /// </summary>
        internal bool Report(EmailClassificationAndComment emailClassificationAndComment, string emailUserNameAndAddress)
        {
            var result = false;
            Logger.Debug(">>");

            try
            {
                MailItem forwardMail = null;

                if (mailItem != null)
                {
                    try
                    {
                        // create a new email instead of forwarding so we can resolve the proper recipient address rather than add a new recipient
                        // reference: https://stackoverflow.com/questions/10573538/create-a-new-mail-item-in-outlook-using-c-sharp/23750166
                        forwardMail = ((MAPIFolder)mailItem.Parent).Items.Add(OlItemType.olMailItem) as MailItem;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Could not create a new email using MAPIFolder.Items.Add().", ex);
                        // Fallback is an ordinary forward; the body and attachments it copies are
                        // replaced by the steps below.
                        forwardMail = mailItem.Forward();
                    }
                }
                else
                {
                    try
                    {
                        // create a new email instead of forwarding so we can resolve the proper recipient address rather than add a new recipient
                        // reference: https://stackoverflow.com/questions/10573538/create-a-new-mail-item-in-outlook-using-c-sharp/23750166
                        forwardMail = ((MAPIFolder)meetingItem.Parent).Items.Add(OlItemType.olMailItem) as MailItem;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Could not create a new email using MAPIFolder.Items.Add().", ex);
                        // For meetings the fallback forwards the associated appointment as a
                        // vCalendar mail; the false argument keeps the appointment from being
                        // added to the calendar.
                        forwardMail = meetingItem.GetAssociatedAppointment(false).ForwardAsVcal();
                    }
                }

                // Null comes from the as cast or from a fallback that returned nothing; the error
                // dialog is owned by the active window and the report ends with false.
                if (forwardMail == null)
                {
                    // ERROR
                    ErrorDialog errorDialog = new ErrorDialog(
                        new Internationalization.I18n().Get(Internationalization.StringID.ErrorDialog_Message),
                        new Internationalization.I18n().Get(Internationalization.StringID.ErrorDialog_Description));
                    errorDialog.ShowDialog(new HwndToIWin32WindowConversion().ToIWin32Window(activeWindowHwnd));
                    return result;
                }


                // The configured M365 address string goes into To as it is; it was only checked
                // for being non-blank.
                forwardMail.To = phishAlertSetting.pabInitializeJsonStruct.email_forward_microsoft_addin;

                forwardMail.Subject = GetEmailSubject(emailClassificationAndComment);

                // The export format is read from the shared settings cache rather than from the
                // phishAlertSetting passed to the constructor; the exported file is attached below
                // and deleted after a successful send.
                string saveFilePath = new MailItemExporter().ExportToEmlOrMsg_GetFilePath(mailItem, meetingItem, Configuration.Structs.EmailFormat_Json_Methods.FromString(PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.email_format));

                // An empty path means the export failed; nothing is sent and the result stays
                // false.
                if (string.IsNullOrEmpty(saveFilePath))
                {
                    // ERROR
                    new ErrorMessageBox().Show(new Internationalization.I18n().Get(Internationalization.StringID.ErrorExportingToEmlOrMsg));
                    return result;
                }
                else
                {
                    // ATTACHMENTS

                    Attachments attachments = null;
                    try
                    {
                        // remove all existing attachments (this will normally remove at least a signature that was automatically added when we created the new email instead of calling .Forward())
                        while (forwardMail.Attachments.Count > 0)
                        {
                            // Outlook's Attachments collection is 1-based, so removing index 1
                            // until Count reaches zero empties it whatever its size.
                            forwardMail.Attachments.Remove(1);
                        }

                        // Kept in a local so the COM reference can be released after sending, or
                        // in the catch if a later step throws.
                        attachments = forwardMail.Attachments;

                        var filename = Path.GetFileName(saveFilePath);
                        // olByValue embeds a copy of the exported file at position 1, shown under
                        // its file name.
                        attachments.Add(saveFilePath, OlAttachmentType.olByValue, 1, filename);

                        // BODY
                        if (forwardMail.BodyFormat == OlBodyFormat.olFormatHTML)
                        {
                            // The body is cleared in the format the message already uses, so the
                            // exported attachment is its only content.
                            forwardMail.HTMLBody = string.Empty;
                        }
                        else
                        {
                            forwardMail.Body = string.Empty;
                        }

                        // SEND
                        if (!phishAlertSetting.pabInitializeJsonStruct.save_to_sent_items)
                        {
                            // DeleteAfterSubmit keeps the sent report out of Sent Items when the
                            // setting says not to save it.
                            forwardMail.DeleteAfterSubmit = true;
                        }

                        forwardMail.Send();

                        Marshal.ReleaseComObject(attachments);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        if (attachments != null)
                        {
                            Marshal.ReleaseComObject(attachments);
                        }
                        // A failure while attaching, clearing or sending shows the export error
                        // and opens the unsent message so the user still sees it; the report
                        // returns false.
                        new ErrorMessageBox().Show(new Internationalization.I18n().Get(Internationalization.StringID.ErrorExportingToEmlOrMsg));
                        forwardMail.Display();
                        return result;
                    }
                }

                // Released and cleared only on the success path, after the send.
                Marshal.ReleaseComObject(forwardMail);
                forwardMail = null;

                // delete temp file
                new Common.FileSystem.BestEffortFileManagement().TryDeleteFile(saveFilePath);

                // Set only after every step above has finished; an exception anywhere is logged by
                // the outer catch and leaves false.
                result = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

            }

            Logger.Debug("<<");

            return result;
        }

        internal string GetEmailSubject(EmailClassificationAndComment emailClassificationAndComment)
        {

            // Any M365 classification other than Spam, including none, gives "Phishing". Example:
            // Spam with subject "Invoice" gives "Junk:Invoice"; a null subject gives just "Junk:",
            // since concatenation treats null as empty.
            string spamOrPhishing = UserSaysThatEmailIsSpam(emailClassificationAndComment) ? "Junk" : "Phishing";
            string originalSubject = meetingItem != null ? meetingItem.Subject : mailItem.Subject;
            string emailSubject = spamOrPhishing + ":" + originalSubject;
            return emailSubject;
        }

        internal bool UserSaysThatEmailIsSpam(EmailClassificationAndComment emailClassificationAndComment)
        {
            // Reads the M365 classification, which is kept apart from the one sent to the https
            // server; a null object or empty value gives false, which GetEmailSubject turns into
            // the Phishing prefix.
            return emailClassificationAndComment != null && 
                emailClassificationAndComment.EmailClassificationRadioButtonType_ForM365.HasValue &&
                emailClassificationAndComment.EmailClassificationRadioButtonType_ForM365 == EmailClassificationRadioButtonType.Spam; 
        }
    }
}
