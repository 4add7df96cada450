/*
 * Reports the item the user is looking at: the single selection in an explorer, or the item open
 * in an inspector. It passes the item to ReporterToOurHttpsServerAndToM365 together with the
 * window handle given at construction. Only items whose Sent flag is true are reported. Exceptions
 * are logged rather than rethrown.
 */
using AddinExpress.MSO;
using Logging.Api;
using Microsoft.Office.Interop.Outlook;
using System;
using Exception = System.Exception;

namespace PhishAlert.OP
{
    internal class ItemSubmitter
    {
        /// <summary>
        /// Window handle stored unchanged and handed to each reporter this class creates.
        /// </summary>
        private readonly IntPtr activeWindowHwnd;

        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ItemSubmitter(IntPtr activeWindowHwnd)
        {
            this.activeWindowHwnd = activeWindowHwnd;
        }

        /// <summary>
        /// Looks for a mail item first and only then for a meeting request, so a selected mail item
        /// always takes the mail path. IsSelectionSupported must also pass, which limits reporting
        /// to exactly one mail item or meeting request.
        /// </summary>
        public void SubmitItem_ActiveExplorer(Microsoft.Office.Interop.Outlook.Explorer outlookAppActiveExplorer)
        {
            try
            {
                Microsoft.Office.Interop.Outlook.MailItem oMailItem = new ConversationAndSelection().GetSingleItemFromSelection(outlookAppActiveExplorer, OlObjectClass.olMail) as Microsoft.Office.Interop.Outlook.MailItem;
                if (oMailItem == null)
                {
                    Microsoft.Office.Interop.Outlook.MeetingItem oMeetingItem = new ConversationAndSelection().GetSingleItemFromSelection(outlookAppActiveExplorer, OlObjectClass.olMeetingRequest) as Microsoft.Office.Interop.Outlook.MeetingItem;
                    if (new ConversationAndSelection().IsSelectionSupported(outlookAppActiveExplorer, true) == true && oMeetingItem.Sent == true)
                    {
                        new ReporterToOurHttpsServerAndToM365(activeWindowHwnd).ReportItem(null, oMeetingItem);
                    }
                }
                else
                {
                    if (new ConversationAndSelection().IsSelectionSupported(outlookAppActiveExplorer, true) == true && oMailItem.Sent == true)
                    {
                        new ReporterToOurHttpsServerAndToM365(activeWindowHwnd).ReportItem(oMailItem, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Casts CurrentItem straight to MailItem, so an open item of another type throws
        /// InvalidCastException; this is logged and nothing is reported. Unsent drafts are skipped
        /// by the Sent test.
        /// </summary>
        public void SubmitItem_ActiveInspector(Microsoft.Office.Interop.Outlook.Inspector outlookAppActiveInspector)
        {
            try
            {
                if (outlookAppActiveInspector != null)
                {
                    Microsoft.Office.Interop.Outlook.MailItem currentItem = (Microsoft.Office.Interop.Outlook.MailItem)outlookAppActiveInspector.CurrentItem;
                    if (currentItem != null && currentItem.Sent == true)
                    {
                        new ReporterToOurHttpsServerAndToM365(activeWindowHwnd).ReportItem(currentItem, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
