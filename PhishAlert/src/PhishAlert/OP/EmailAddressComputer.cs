/*
 * Formats an Outlook account's current user, or an Exchange user, as the name followed by the SMTP
 * address in angle brackets.
 */
using Microsoft.Office.Interop.Outlook;

namespace PhishAlert.OP
{
    class EmailAddressComputer
    {
        public string GetEmailUserNameAndAddress(Account account)
        {
            return account.CurrentUser.Name + " <" + account.SmtpAddress + ">";
        }
        /// <summary>
        /// Here the name and the primary SMTP address both come from the Exchange user itself.
        /// </summary>
        internal string GetEmailUserNameAndAddress(ExchangeUser exchangeUser)
        {
            return exchangeUser.Name + " <" + exchangeUser.PrimarySmtpAddress + ">";
        }
    }
}
