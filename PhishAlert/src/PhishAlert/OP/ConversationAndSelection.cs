/*
 * Decides whether the active Outlook explorer's selection can be reported, and fetches that one
 * selected item. IsSelectionSupported and GetSingleItemFromSelection both read the explorer's
 * folder, view and selection. They then ask IsConversationEnabledForFolder, which in turn asks
 * IsConversationEnabledForStore about the folder's store. A selection passes only if it holds
 * exactly one item whose class is in _supportedObjectTypes or equals the requested type. Each
 * method logs and swallows exceptions and returns false or null instead.
 */
using AddinExpress.MSO;
using Logging.Api;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Exception = System.Exception;

namespace PhishAlert.OP
{
    /// <summary>
    /// Holds no Outlook state between calls, because each method reads what it needs from its
    /// arguments. The callers here create a fresh instance for each check.
    /// </summary>
    internal class ConversationAndSelection
    {
        /// <summary>
        /// Item classes accepted by IsSelectionSupported: mail items and meeting requests, added by
        /// the constructor. No method here changes the list afterwards.
        /// </summary>
        private List<OlObjectClass> _supportedObjectTypes = new List<OlObjectClass>();

        /// <summary>
        /// Logger keyed by the declaring type, which is found by reflection when the type is
        /// initialized.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ConversationAndSelection()
        {
            _supportedObjectTypes.Add(OlObjectClass.olMail);
            _supportedObjectTypes.Add(OlObjectClass.olMeetingRequest);
        }

        /// <summary>
        /// Returns true only when all three hold: the view is non-null, the folder's store reports
        /// conversations enabled, and the view is a table view. For example, a conversation-enabled
        /// store shown in a non-table view gives false. On an exception it logs and returns
        /// whatever result was set before the failure.
        /// </summary>
        public bool IsConversationEnabledForFolder(Microsoft.Office.Interop.Outlook.Folder currentFolder, Microsoft.Office.Interop.Outlook.View myView)
        {
            Logger.Debug(">>");
            bool result = false;

            try
            {
                if (null != myView)
                {
                    if (IsConversationEnabledForStore(currentFolder))
                    {
                        if (myView.ViewType == OlViewType.olTableView)
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }

                    // Releases the view that the caller passed in, so the caller must not use it
                    // after this call. Both callers here read the view just before the call and
                    // don't touch it again.
                    Marshal.ReleaseComObject(myView);
                    myView = null;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Gives true only when the selection holds exactly one item whose class is in
        /// _supportedObjectTypes. Zero or several selected items give false. The single-item test
        /// is the same class check whether or not conversations are enabled. Exceptions are logged
        /// and false is returned.
        /// </summary>
        public bool IsSelectionSupported(Microsoft.Office.Interop.Outlook.Explorer outlookAppActiveExplorer, bool showPromptOnFail)
        {
            Logger.Debug(">>");
            bool result = false;
            bool conversationEnabledForFolder = false;
            Microsoft.Office.Interop.Outlook.Selection currentSelection = null;
            Microsoft.Office.Interop.Outlook.View myView = null;

            Microsoft.Office.Interop.Outlook.Folder currentFolder = null;
            try
            {
                currentSelection = outlookAppActiveExplorer.Selection;
                if (currentSelection == null)
                {
                    return false;
                }

                // The 'as' cast yields null for a folder object that isn't a Folder. The next line
                // then throws, and the catch below leaves the result false.
                currentFolder = outlookAppActiveExplorer.CurrentFolder as Microsoft.Office.Interop.Outlook.Folder;

                myView = currentFolder.CurrentView;
                // The folder's view is released inside this call and is not used again here.
                conversationEnabledForFolder = IsConversationEnabledForFolder(currentFolder, myView);

                switch (currentSelection.Count)
                {
                    case 0:
                        result = false;
                        break;

                    case 1:
                        if (conversationEnabledForFolder == true)
                        {
                            object testItem = null;
                            // Outlook collections are 1-based, so index 1 is the only selected
                            // item.
                            testItem = currentSelection[1];

                            if (testItem != null)
                            {
                                if (_supportedObjectTypes.Contains(OutlookReflection.GetObjectClass(testItem)))
                                {
                                    result = true;
                                }

                                // Releases the item reference taken from the selection once its
                                // class has been read.
                                Marshal.ReleaseComObject(testItem);
                                testItem = null;
                            }
                        }
                        else
                        {
                            object testItem = null;
                            testItem = currentSelection[1];
                            if (testItem != null)
                            {
                                OlObjectClass msgClass = OutlookReflection.GetObjectClass(testItem);

                                if (_supportedObjectTypes.Contains(msgClass))
                                {
                                    result = true;
                                }
                                else
                                {
                                    result = false;
                                }

                                Marshal.ReleaseComObject(testItem);
                                testItem = null;
                            }
                        }
                        break;

                    default:
                        result = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            myView = null;
            currentSelection = null;
            currentFolder = null;
            outlookAppActiveExplorer = null;
            return result;
        }

        /// <summary>
        /// Reads the store's IsConversationEnabled property by name through
        /// ReflectionPropertyGetter. If that read or the cast to bool fails, the error is swallowed
        /// silently and false is returned. A failure getting the store itself is logged. The store
        /// reference is released after the read.
        /// </summary>
        public bool IsConversationEnabledForStore(Microsoft.Office.Interop.Outlook.Folder currentFolder)
        {
            Logger.Debug(">>");
            bool result = false;
            try
            {
                object folderStore = null;
                folderStore = currentFolder.Store;
                if (null != folderStore)
                {
                    try
                    {
                        // The inner try keeps a failed read local, so the store is still released
                        // below.
                        result = (bool)ReflectionPropertyGetter.GetProperty(folderStore, "IsConversationEnabled");
                    }
                    catch
                    {
                    }

                    Marshal.ReleaseComObject(folderStore);
                    folderStore = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Returns the one selected item, or null when the explorer has no Folder, view or
        /// selection, or when the selection isn't exactly one item. With conversations enabled, it
        /// returns the item as MailItem or MeetingItem only if its class equals
        /// supportedMessageType; a mismatch or an unreadable item gives null. Otherwise it returns
        /// the raw item without checking its class. Example: a mail item in a non-table view is
        /// returned even when a meeting request was asked for.
        /// </summary>
        public object GetSingleItemFromSelection(Microsoft.Office.Interop.Outlook.Explorer outlookAppActiveExplorer, Microsoft.Office.Interop.Outlook.OlObjectClass supportedMessageType)
        {
            Logger.Debug(">>");
            object result = null;
            try
            {
                Microsoft.Office.Interop.Outlook.Selection currentSelection = null;
                Microsoft.Office.Interop.Outlook.View myView = null;
                Microsoft.Office.Interop.Outlook.Folder currentFolder = null;

                // Each explorer read is wrapped separately, so a failing property leads only to
                // the null return that follows it.
                try
                {
                    currentFolder = outlookAppActiveExplorer.CurrentFolder as Microsoft.Office.Interop.Outlook.Folder;
                }
                catch
                {
                }

                if (currentFolder == null)
                {
                    return result;
                }

                try
                {
                    myView = (Microsoft.Office.Interop.Outlook.View)outlookAppActiveExplorer.CurrentView;
                }
                catch
                {
                }

                if (myView == null)
                {
                    return result;
                }

                try
                {
                    currentSelection = outlookAppActiveExplorer.Selection;
                }
                catch
                {
                }

                if (currentSelection == null)
                {
                    return result;
                }

                if (currentSelection.Count != 1)
                {
                    return result;
                }

                if (currentFolder != null)
                {
                    // Uses a new instance, and this call also releases myView.
                    if (new ConversationAndSelection().IsConversationEnabledForFolder(currentFolder, myView))
                    {
                        try
                        {
                            if (currentSelection[1] != null)
                            {
                                if (OutlookReflection.GetObjectClass(currentSelection[1]) == supportedMessageType)
                                {
                                    // Any supportedMessageType other than mail or meeting request
                                    // falls through with the result still null.
                                    if (supportedMessageType == OlObjectClass.olMail)
                                    {
                                        return currentSelection[1] as Microsoft.Office.Interop.Outlook.MailItem;
                                    }
                                    else if (supportedMessageType == OlObjectClass.olMeetingRequest)
                                    {
                                        return currentSelection[1] as Microsoft.Office.Interop.Outlook.MeetingItem;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // skipping items like voicemails in exchange server. cannot cast or get object type.

                            // Underlying Message object not supported--this object could represent another Exchange object type 
                            // such as a contact or an appointment.The physical class of this Message object is 'Msg.Voice.UM'.
                        }
                    }
                    else
                    {
                        // Any item class is returned here; narrowing it is left to the caller's
                        // 'as' cast.
                        result = currentSelection[1];
                    }
                }
                else
                {
                    result = currentSelection[1];
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return result;
        }
    }
}
