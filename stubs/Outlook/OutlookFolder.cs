// Stand-in for Outlook's Folder (MAPIFolder) with its Items, current View and Store, with only the
// members the add-in calls: the Inbox, a mail folder (of mail and meeting items) of an Exchange
// store shown in a table view.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace OutlookHost
{
    [InteropInterface("Microsoft.Office.Interop.Outlook.Folder")]
    public class OutlookFolder
    {
        // OlItemType.olMailItem.
        internal const int MailItemType = 0;

        private readonly OutlookItems items;

        protected OutlookFolder(OutlookNameSpace session)
        {
            items = InteropBridge.New<OutlookItems>(session, this);
        }

        /// <summary>OlItemType: a mail folder.</summary>
        public int DefaultItemType => MailItemType;

        public object Items => items;

        public object CurrentView { get; } = InteropBridge.New<OutlookView>();

        public object Store { get; } = InteropBridge.New<OutlookStore>();

        internal void Add(OutlookItem item)
        {
            items.List.Add(item);
        }

        internal void Remove(OutlookItem item)
        {
            items.List.Remove(item);
        }

        internal bool Contains(object item)
        {
            return item is OutlookItem each && items.List.Contains(each);
        }
    }

    [InteropInterface("Microsoft.Office.Interop.Outlook.Items")]
    public class OutlookItems : IEnumerable
    {
        private readonly OutlookNameSpace session;
        private readonly OutlookFolder folder;

        protected OutlookItems(OutlookNameSpace session, OutlookFolder folder)
        {
            this.session = session;
            this.folder = folder;
        }

        internal List<OutlookItem> List { get; } = new List<OutlookItem>();

        /// <summary>
        /// A new, unsaved mail item (Type an OlItemType; omitted means mail). Outlook does not put
        /// it in the folder until it is saved, and only mail items are made here.
        /// </summary>
        public object Add(object Type)
        {
            if (Type is IConvertible && Convert.ToInt32(Type) != OutlookFolder.MailItemType)
            {
                throw new COMException("Only mail items can be created in this stand-in.");
            }
            return InteropBridge.New<OutlookMailItem>(session, folder);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<OutlookItem>(List).GetEnumerator();
        }
    }

    /// <summary>The folder's current view: a table (list) view, Outlook's default for mail.</summary>
    [InteropInterface("Microsoft.Office.Interop.Outlook.View")]
    public class OutlookView
    {
        protected OutlookView()
        {
        }

        public string Name { get; set; } = "Compact";

        /// <summary>OlViewType.olTableView.</summary>
        public int ViewType => 0;
    }

    [InteropInterface("Microsoft.Office.Interop.Outlook.Store")]
    public class OutlookStore
    {
        protected OutlookStore()
        {
        }

        /// <summary>Read by the add-in through reflection; Exchange stores support conversations.</summary>
        public bool IsConversationEnabled => true;
    }
}
