/*
 * Runs one report of a selected mail or meeting item. It tells the server the add-in was used and
 * asks the user to confirm and classify, then picks a path from the item's headers. A validated
 * training tnid ends the run. A crid the server accepts is reported as simulated phishing and the
 * item is deleted. Anything else goes to ReportNonSimulatedPhishing, which fetches forward info,
 * hands it to ReporterToOurHttpsServer and then ReporterToM365, deletes the item and shows a
 * notice. The reporting methods catch and log exceptions rather than passing them up, and flags
 * and message texts come from the shared settings cache.
 */
using Common.Hwnd;
using Logging.Api;
using Configuration.Structs;
using SelraNor.NonAutoupdate;
using Microsoft.Office.Interop.Outlook;
using PhishAlert.Extension;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PhishAlert.OP
{
    class ReporterToOurHttpsServerAndToM365
    {

        private static readonly Logging.Api.ILogger Logger = Logging.Api.LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Owner window for the confirmation, congratulations and error dialogs.
        /// </summary>
        private readonly nint activeWindowHwnd;

        public ReporterToOurHttpsServerAndToM365(nint activeWindowHwnd)
        {
            this.activeWindowHwnd = activeWindowHwnd;
        }

        public void ReportItem(MailItem oneMailItem, MeetingItem oneMeetingItem)
        {
            Logger.Debug(">>");

            // With no item there is nothing to report; this exits before the closing debug log.
            if (oneMailItem == null && oneMeetingItem == null) return;

            try
            {
                // The meeting item is preferred whenever both are present, here and for the header
                // reads below.
                string email_Subject = (oneMeetingItem != null ? oneMeetingItem.Subject : oneMailItem.Subject)!;
                string email_From = (oneMeetingItem != null ? oneMeetingItem.SenderName : oneMailItem.SenderName!);

                EmailAddress_AndNameAndAddress emailAddress_AndNameAndAddress = new FinalEmail_SenderDataGetter().GetSenderData(oneMailItem, oneMeetingItem);

                // The server is told the button was pressed before the user answers the dialog, so
                // this call happens even when the user cancels.
                ApiCall_MainButtonWasPressed_AddinInitialized(emailAddress_AndNameAndAddress.UserEmailAddress);

                // Cancel or a dialog failure ends the run without reporting.
                if (!ShowMainDialog_ReturnShouldContinue(email_Subject, email_From, out EmailClassificationAndComment emailClassificationAndComment))
                {
                    return;;
                }

                var headerString = oneMeetingItem != null ? oneMeetingItem.HeaderString() : oneMailItem.HeaderString();

                // Without transport headers neither crid nor tnid could be read, so the report
                // stops with an error message.
                if (headerString == null || headerString == string.Empty)
                {
                    new ErrorMessageBox().Show(new Internationalization.I18n().Get(Internationalization.StringID.EmailDoesNotContainHeaders));
                    return;
                }

                var crid = string.Empty;
                // Only the first value of the header is used; an absent header leaves crid empty.
                var cridHeaders = oneMeetingItem != null ? oneMeetingItem.Headers("X-PHISH-CRID") : oneMailItem.Headers("X-PHISH-CRID");
                if (cridHeaders.Length > 0) crid = cridHeaders[0];

                string tnid = string.Empty;
                string[] tnidHeaders = oneMeetingItem != null ? oneMeetingItem.Headers("X-TRAIN-TNID") : oneMailItem.Headers("X-TRAIN-TNID");
                if (tnidHeaders.Length > 0) tnid = tnidHeaders[0];

                bool canContinueReporting = true;
                // The tnid check runs only when the setting enables it; a valid tnid ends the run
                // without deleting the item, while an invalid one falls through to the crid and
                // non-simulated checks.
                if (!string.IsNullOrEmpty(tnid) && PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.enable_tnid_validation)
                {
                    // If the report was valid (good tnid), we end running the PAB plugin.
                    ReportTrainingVideosEmail(tnid, out bool isValidTnid);
                    if (isValidTnid) { canContinueReporting = false; }
                }

                if (canContinueReporting)
                {
                    // A crid the server accepts marks a simulated phishing mail; it is deleted and
                    // nothing else is reported.
                    if (!string.IsNullOrEmpty(crid))
                    {
                        // If the report was valid (good crid), we delete the email.
                        ReportSimulatedPhishing(crid, out bool isInvalidCrid);
                        if (!isInvalidCrid)
                        {
                            new MailItemDeleter().DeleteItem(oneMailItem, oneMeetingItem);
                            canContinueReporting = false;
                        }
                    }
                }

                // Reached when there was no usable tnid or crid, or the server did not accept
                // them.
                if (canContinueReporting)
                {
                    // the user reported an email that is NOT part of a Simulated Phising campaign.
                    ReportNonSimulatedPhishing(oneMailItem, oneMeetingItem, emailClassificationAndComment, emailAddress_AndNameAndAddress);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            Logger.Debug("<<");
        }


        /// <summary>
        /// Sends the user's address as sender_email with the AddinInitialized call; the result is
        /// ignored and failures are only logged, so reporting goes on.
        /// </summary>
        void ApiCall_MainButtonWasPressed_AddinInitialized(string finalEmail_From)
        {
            try
            {
                ApiAccess apiAccess = new ApiAccess();
                Dictionary<string, object> additionalData = new Dictionary<string, object>
                {
                    { "sender_email", finalEmail_From }
                };

                apiAccess.ApiCall(ApiAccess.ApiType.AddinInitialized, null, additionalData);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


         void ReportTrainingVideosEmail(string tnid, out bool isValidTnid)
        {
            Logger.Debug(">> tnid " + tnid);
            // Stays false unless the server result says the tnid is valid.
            isValidTnid = false;

            try
            {
                ApiAccess apiAccess = new ApiAccess();
                Dictionary<string, object> additionalData = new Dictionary<string, object>
                {
                    { "tnid", tnid },
                };

                isValidTnid = apiAccess.ApiCall(ApiAccess.ApiType.ReportTrainingVideosEmail, null, additionalData).IsValidTnid();
                if (isValidTnid)
                {
                    // The thank-you dialog is gated by show_message_report_pst but shows
                    // message_report_non_phishing as its text.
                    if (PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.show_message_report_pst)
                    {
                        var congratulationsDialog = new CongratulationsDialog();
                        congratulationsDialog.PromptMessage = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.message_report_non_phishing;

                        Logger.Information($"Prompt Message=" + congratulationsDialog.PromptMessage + ".");

                        congratulationsDialog.mainPictureBox.Image = Properties.Resources.ThankYou_32;
                        congratulationsDialog.ShowDialog(new HwndToIWin32WindowConversion().ToIWin32Window(activeWindowHwnd));

                    }
                    
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            Logger.Debug($"<< tnid {tnid} isValidTnid {isValidTnid}");
        }


        bool ShowMainDialog_ReturnShouldContinue(string email_Subject, string email_From, out EmailClassificationAndComment emailClassificationAndComment)
        {
            Logger.Debug(">>");

            // Preset so the out value is non-null even when the user cancels or the dialog throws.
            emailClassificationAndComment = new EmailClassificationAndComment();

            var result = false;

            try
            {
                var confirmationDialog = new ConfirmationDialog(
                    PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct,
                    email_Subject,
                    email_From);
                // Only Yes counts as confirmation; any other result keeps the empty classification
                // and returns false.
                if (confirmationDialog.ShowDialog(new HwndToIWin32WindowConversion().ToIWin32Window(activeWindowHwnd)) == System.Windows.Forms.DialogResult.Yes)
                {
                    result = true;
                    emailClassificationAndComment = confirmationDialog.GetResult();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return result;
        }

        void ReportSimulatedPhishing(string crid, out bool isInvalidCrid)
        {
            Logger.Debug(">> crid " + crid);
            isInvalidCrid = false;

            try
            {
                ApiAccess apiAccess = new ApiAccess();
                Dictionary<string, object> additionalData = new Dictionary<string, object>
                {
                    { "crid", crid },
                };

                // IsInvalidCridOrTnid decides; when the crid is accepted, the thank-you dialog
                // shows message_report_pst if show_message_report_pst is set.
                isInvalidCrid = apiAccess.ApiCall(ApiAccess.ApiType.ReportSimulated, null, additionalData).IsInvalidCridOrTnid();
                if (!isInvalidCrid)
                {
                    if (PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.show_message_report_pst)
                    {
                        var congratulationsDialog = new CongratulationsDialog();
                        congratulationsDialog.PromptMessage = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.message_report_pst;

                        Logger.Information($"Prompt Message=" + congratulationsDialog.PromptMessage + ".");

                        congratulationsDialog.mainPictureBox.Image = Properties.Resources.ThankYou_32;
                        congratulationsDialog.ShowDialog(new HwndToIWin32WindowConversion().ToIWin32Window(activeWindowHwnd));

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            Logger.Debug($"<< crid {crid} isInvalidCrid {isInvalidCrid}");
        }


        /// <summary>
        /// Returns true once both reporters succeeded, the item was deleted and any notice was
        /// shown; a failing reporter returns false before deletion.
        /// </summary>
        bool ReportNonSimulatedPhishing(MailItem mailItem, MeetingItem meetingItem, EmailClassificationAndComment emailClassificationAndComment, EmailAddress_AndNameAndAddress emailAddress_AndNameAndAddress)
        {
            bool isSuccessful = false;

            try
            {
                WebResult webResult = null;
                ReportNonSimulated_ForwardInfo reportNonSimulated_ForwardInfo = ApiCall_GetReportNonSimulated_ForwardInfo(ref webResult, emailAddress_AndNameAndAddress.UserEmailAddress, emailClassificationAndComment);
                // webResult is null if the API call threw before assigning it, which throws here
                // and lands in the catch below. An error result leaves no forward info, so nothing
                // can be reported and the message stays in the mailbox; an empty address list
                // goes on to the reporters, which still send to the settings' addresses and M365.
                if (webResult.IsError)
                {
                    return false;
                }
                // noEmailAddresses tells whether the server path had no receivers; a false result
                // stops here, so M365 is not tried and the item is kept.
                if (!new ReporterToOurHttpsServer(activeWindowHwnd, mailItem, meetingItem).
                    ReportIfNeeded(
                    emailClassificationAndComment,
                    emailAddress_AndNameAndAddress.EmailUserNameAndAddress,
                    reportNonSimulated_ForwardInfo,
                    out bool noEmailAddresses))
                {
                    return false;
                }

                // M365
                if (!new ReporterToM365(activeWindowHwnd, PhishAlertSettingCache.Instance.PhishAlertSetting, mailItem, meetingItem).
                    ReportIfNeeded(
                    emailClassificationAndComment,
                    emailAddress_AndNameAndAddress.EmailUserNameAndAddress,
                    out bool isM365Enabled))
                {
                    return false;
                }

                // The server path had no receivers and M365 was off, so the notice names missing receivers
                // instead of thanking the user.
                if (noEmailAddresses && !isM365Enabled)
                {
                    string error_message = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.PABLocalizedTerms.PABv2.FooterNotifications.Complete + " : "
                        + PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.PABLocalizedTerms.PABv2.FooterNotifications.NoReceivers;
                    new ErrorMessageBox().Show(error_message);
                }

                // The item is deleted even when no receiver got the report, right after the
                // missing-receivers notice.
                new MailItemDeleter().DeleteItem(mailItem, meetingItem);

                // Thanks the user only when at least one path had a receiver, the opposite case of
                // the notice above; the dialog also needs show_message_report_non_pst.
                if (!noEmailAddresses || isM365Enabled)
                {
                    if (PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.show_message_report_non_pst)
                    {

                        var congratulationsDialog = new CongratulationsDialog();
                        congratulationsDialog.PromptMessage = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.message_report_non_pst;

                        Logger.Information($"Prompt message '" + congratulationsDialog.PromptMessage + "'.");
                        congratulationsDialog.ShowDialog(new HwndToIWin32WindowConversion().ToIWin32Window(activeWindowHwnd));
                    }
                }

                isSuccessful = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            Logger.Debug($"<< result {isSuccessful}");

            return isSuccessful;
        }


        /// <summary>
        /// webResult is passed by ref so the caller can check IsError; it keeps the passed-in value
        /// if the call throws, and the returned forward info is null on error or exception.
        /// </summary>
        ReportNonSimulated_ForwardInfo ApiCall_GetReportNonSimulated_ForwardInfo(ref WebResult webResult, string emailAddress, EmailClassificationAndComment emailClassificationAndComment)
        {
            Logger.Debug(">>");

            ReportNonSimulated_ForwardInfo reportNonSimulated_ForwardInfo = null;

            try
            {
                ApiAccess apiAccess = new ApiAccess();
                Dictionary<string, object> additionalData = new Dictionary<string, object>
                {
                    { "sender_email", emailAddress }
                };

                // user_disposition_value is added only when the user chose a classification for
                // the server, as "Spam", "Phish" or "Unknown".
                if (emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer.HasValue)
                {
                    additionalData.Add("user_disposition_value", EmailClassificationRadioButtonType_Methods.ToStringForJson(emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer.Value));
                }

                webResult = apiAccess.ApiCall(ApiAccess.ApiType.ReportNonSimulated, null, additionalData);

                if (!webResult.IsError)
                {
                    // Data is cast to ReportNonSimulated_ForwardInfo; a failing cast lands in the
                    // catch and returns null.
                    reportNonSimulated_ForwardInfo = (ReportNonSimulated_ForwardInfo)webResult.Data;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return reportNonSimulated_ForwardInfo;
            }

            return reportNonSimulated_ForwardInfo;
        }

    }
}
