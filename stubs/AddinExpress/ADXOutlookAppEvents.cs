// Stand-in for Add-in Express's AddinExpress.MSO, with only the members that the add-in and the
// stand-in Outlook host use. This file holds the component that relays Outlook application events.

using System;
using System.ComponentModel;

namespace AddinExpress.MSO
{
    /// <summary>
    /// Relays Outlook application events to the add-in. ADXAddinModule finds it in the designer's
    /// container and raises its events when the host reports them.
    /// </summary>
    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>Outlook is closing.</summary>
        public event EventHandler Quit;

        /// <summary>The selection in an Explorer changed; the argument is that Explorer.</summary>
        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;

        internal void RaiseQuit()
        {
            Quit?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseExplorerSelectionChange(object explorer)
        {
            ExplorerSelectionChange?.Invoke(this, explorer);
        }
    }
}
