// Stand-in for Outlook's Explorer (the main window) with its Selection, and the Inspector (the
// window of an open item), with only the members the add-in calls.

using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace OutlookHost
{
    [InteropInterface("Microsoft.Office.Interop.Outlook.Explorer")]
    public class OutlookExplorer
    {
        private readonly OutlookFolder folder;
        private readonly List<object> selected = new List<object>();

        protected OutlookExplorer(OutlookFolder folder)
        {
            this.folder = folder;
        }

        public object CurrentFolder => folder;

        public object CurrentView => folder.CurrentView;

        /// <summary>A fresh Selection each time, as Outlook's; an item deleted since is no longer in it.</summary>
        public object Selection => InteropBridge.New<OutlookSelection>(selected.Where(folder.Contains).ToList());

        internal void Select(object item)
        {
            selected.Clear();
            selected.Add(item);
        }
    }

    [InteropInterface("Microsoft.Office.Interop.Outlook.Selection")]
    public class OutlookSelection : IEnumerable
    {
        private readonly List<object> items;

        protected OutlookSelection(List<object> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        /// <summary>Index is one-based, as in Outlook.</summary>
        public object this[object Index] => items[System.Convert.ToInt32(Index) - 1];

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    [InteropInterface("Microsoft.Office.Interop.Outlook.Inspector")]
    public class OutlookInspector
    {
        protected OutlookInspector(object currentItem)
        {
            CurrentItem = currentItem;
        }

        public object CurrentItem { get; }
    }
}
