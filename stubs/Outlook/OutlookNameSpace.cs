// Stand-in for Outlook's NameSpace (the MAPI session) and the user it is logged on as: Account,
// Recipient, AddressEntry and ExchangeUser, with only the members the add-in calls. The session
// also holds the mail folders on disk: Inbox, Outbox and DeletedItems in the host's working folder.

using System.IO;

namespace OutlookHost
{
    [InteropInterface("Microsoft.Office.Interop.Outlook.NameSpace")]
    public class OutlookNameSpace
    {
        protected OutlookNameSpace(string dataDirectory, string userName, string userAddress)
        {
            UserName = userName;
            UserAddress = userAddress;
            InboxPath = Directory.CreateDirectory(Path.Combine(dataDirectory, "Inbox")).FullName;
            OutboxPath = Directory.CreateDirectory(Path.Combine(dataDirectory, "Outbox")).FullName;
            DeletedItemsPath = Directory.CreateDirectory(Path.Combine(dataDirectory, "DeletedItems")).FullName;
            var exchangeUser = InteropBridge.New<OutlookExchangeUser>(userName, userAddress);
            var currentUser = InteropBridge.New<OutlookRecipient>(userName, InteropBridge.New<OutlookAddressEntry>(exchangeUser));
            CurrentUser = currentUser;
            Account = InteropBridge.New<OutlookAccount>(userAddress, currentUser);
            Inbox = InteropBridge.New<OutlookFolder>(this);
        }

        public object CurrentUser { get; }

        internal string UserName { get; }

        internal string UserAddress { get; }

        internal string InboxPath { get; }

        internal string OutboxPath { get; }

        internal string DeletedItemsPath { get; }

        /// <summary>The profile's only mail account.</summary>
        internal OutlookAccount Account { get; }

        internal OutlookFolder Inbox { get; }
    }

    /// <summary>A mail account, which mail is sent with.</summary>
    [InteropInterface("Microsoft.Office.Interop.Outlook.Account")]
    public class OutlookAccount
    {
        protected OutlookAccount(string smtpAddress, OutlookRecipient currentUser)
        {
            SmtpAddress = smtpAddress;
            CurrentUser = currentUser;
        }

        public string SmtpAddress { get; }

        public object CurrentUser { get; }
    }

    [InteropInterface("Microsoft.Office.Interop.Outlook.Recipient")]
    public class OutlookRecipient
    {
        protected OutlookRecipient(string name, OutlookAddressEntry addressEntry)
        {
            Name = name;
            AddressEntry = addressEntry;
        }

        public string Name { get; }

        public object AddressEntry { get; }
    }

    /// <summary>The user's entry in the Exchange address list, so GetExchangeUser finds the user.</summary>
    [InteropInterface("Microsoft.Office.Interop.Outlook.AddressEntry")]
    public class OutlookAddressEntry
    {
        private readonly OutlookExchangeUser exchangeUser;

        protected OutlookAddressEntry(OutlookExchangeUser exchangeUser)
        {
            this.exchangeUser = exchangeUser;
        }

        public object GetExchangeUser()
        {
            return exchangeUser;
        }
    }

    [InteropInterface("Microsoft.Office.Interop.Outlook.ExchangeUser")]
    public class OutlookExchangeUser
    {
        protected OutlookExchangeUser(string name, string primarySmtpAddress)
        {
            Name = name;
            PrimarySmtpAddress = primarySmtpAddress;
        }

        public string Name { get; }

        public string PrimarySmtpAddress { get; }
    }
}
