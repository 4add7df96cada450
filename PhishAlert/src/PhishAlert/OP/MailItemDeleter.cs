/*
 * Calls Delete on the reported item: the meeting item when one is given, and the mail item
 * otherwise. With both null it does nothing. A failed Delete is logged together with the item's
 * subject.
 */
using Logging.Api;
using System;

namespace PhishAlert.OP
{
    internal class MailItemDeleter
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public void DeleteItem(Microsoft.Office.Interop.Outlook.MailItem oneMailItem, Microsoft.Office.Interop.Outlook.MeetingItem oneMeetingItem)
        {
            if (oneMailItem == null && oneMeetingItem == null) { return; }

            try
            {
                if (oneMeetingItem != null)
                {
                    oneMeetingItem.Delete();
                }
                else
                {
                    oneMailItem.Delete();
                }
            }
            catch (Exception ex)
            {
                string itemSubject = oneMeetingItem != null ? oneMeetingItem.Subject : oneMailItem.Subject;
                Logger.Error("Failed to delete mail item '" + itemSubject + "'.", ex);
            }
        }
    }
}
