/*
 * Finds the reporting user's SMTP address and a display string for a mail or meeting item. The
 * address first comes from the item's sending account. For a meeting, the associated appointment
 * is forwarded as vCal to get a MailItem that carries a sending account. If the address is still
 * empty after that, the session's current Exchange user fills both fields. Failures are logged,
 * and empty strings stand for anything not found.
 */
using System;
using Logging.Api;
using System.Runtime.InteropServices;

namespace PhishAlert.OP
{
    internal class FinalEmail_SenderDataGetter
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// mailItem takes precedence, and meetingItem is read only when mailItem is null. If both
        /// are null, each step throws and is logged, and two empty strings come back.
        /// </summary>
        public EmailAddress_AndNameAndAddress GetSenderData(Microsoft.Office.Interop.Outlook.MailItem mailItem, Microsoft.Office.Interop.Outlook.MeetingItem meetingItem)
        {
            EmailAddress_AndNameAndAddress emailAddress_AndNameAndAddress = new EmailAddress_AndNameAndAddress();

            try
            {
                try
                {
                    if (mailItem != null)
                    {
                        if (mailItem.SendUsingAccount != null)
                        {
                            emailAddress_AndNameAndAddress.UserEmailAddress = mailItem.SendUsingAccount.SmtpAddress;
                            emailAddress_AndNameAndAddress.EmailUserNameAndAddress = new EmailAddressComputer().GetEmailUserNameAndAddress(mailItem.SendUsingAccount);
                        }
                        else
                        {
                            Logger.Debug("MailItem.SendUsingAccount is null. Possible reason: Outlook/Exchange shared mailbox.");
                        }
                    }
                    else
                    {
                        // ForwardAsVcal creates a temporary MailItem only so its SendUsingAccount
                        // can be read. The finally block releases it even when that read fails.
                        Microsoft.Office.Interop.Outlook.MailItem oMailItem = meetingItem.GetAssociatedAppointment(false).ForwardAsVcal();
                        try
                        {
                            emailAddress_AndNameAndAddress.UserEmailAddress = oMailItem.SendUsingAccount.SmtpAddress;
                            emailAddress_AndNameAndAddress.EmailUserNameAndAddress = new EmailAddressComputer().GetEmailUserNameAndAddress(oMailItem.SendUsingAccount);
                        }
                        finally
                        {
                            Marshal.ReleaseComObject(oMailItem);
                            oMailItem = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }

                // Reached whenever the first step left the address empty: a null SendUsingAccount,
                // an empty SmtpAddress, or any exception above.
                if (string.IsNullOrEmpty(emailAddress_AndNameAndAddress.UserEmailAddress))
                {
                    try
                    {
                        Microsoft.Office.Interop.Outlook.ExchangeUser oResolvedUser = null;
                        if (mailItem != null)
                        {
                            oResolvedUser = mailItem.Session.CurrentUser.AddressEntry.GetExchangeUser();
                        }
                        else
                        {
                            oResolvedUser = meetingItem.Session.CurrentUser.AddressEntry.GetExchangeUser();
                        }

                        // For a current user who isn't an Exchange user, GetExchangeUser returns
                        // null, so this line throws. The exception is logged and both fields stay
                        // empty.
                        emailAddress_AndNameAndAddress.UserEmailAddress = oResolvedUser.PrimarySmtpAddress;
                        emailAddress_AndNameAndAddress.EmailUserNameAndAddress = new EmailAddressComputer().GetEmailUserNameAndAddress(oResolvedUser);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Could not get MailItem.SendUsingAccount. Could not get MailItem.Session.CurrentUser.AddressEntry.GetExchangeUser.", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return emailAddress_AndNameAndAddress;
        }
    }

    /// <summary>
    /// Result holder. Its fields start empty rather than null, so callers can test them with
    /// string.IsNullOrEmpty or concatenate them directly.
    /// </summary>
    internal class EmailAddress_AndNameAndAddress
    {
        public string UserEmailAddress = string.Empty;
        public string EmailUserNameAndAddress = string.Empty;
    }
}
