using Microsoft.Office.Interop.Outlook;

namespace PhishAlert.OP
{
    class EmailAddressComputer
    {
        public string GetEmailUserNameAndAddress(Account account)
        {
            string emailAddress = account.CurrentUser.Name + " <" + account.SmtpAddress + ">";
            return emailAddress;
        }
        internal string GetEmailUserNameAndAddress(ExchangeUser exchangeUser)
        {
            string emailAddress = exchangeUser.Name + " <" + exchangeUser.PrimarySmtpAddress + ">";
            return emailAddress;
        }
    }
}
