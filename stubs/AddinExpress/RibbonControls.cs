// Stand-in for Add-in Express's AddinExpress.MSO, with only the members that the add-in and the
// stand-in Outlook host use. This file holds the ribbon components the add-in's designer creates.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    /// <summary>
    /// Base of every ribbon component. Each adds itself to the designer's container, which is how
    /// ADXAddinModule finds it again.
    /// </summary>
    public abstract class ADXRibbonControl : Component
    {
        protected ADXRibbonControl(IContainer container)
        {
            container.Add(this);
        }

        public string Id { get; set; }

        public string Caption { get; set; }

        public ADXRibbons Ribbons { get; set; }

        /// <summary>The tab, group or context menu whose Controls hold this control.</summary>
        internal ADXRibbonControl Parent { get; set; }

        /// <summary>Set when the module connects to its host; null before that.</summary>
        internal ADXAddinModule Module { get; set; }
    }

    /// <summary>Child controls of a tab, group or context menu; adding one records its parent.</summary>
    public class ADXRibbonControls : Collection<ADXRibbonControl>
    {
        private readonly ADXRibbonControl owner;

        internal ADXRibbonControls(ADXRibbonControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, ADXRibbonControl item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container)
            : base(container)
        {
            Controls = new ADXRibbonControls(this);
        }

        /// <summary>A built-in tab to add to, instead of a new tab.</summary>
        public string IdMso { get; set; }

        public ADXRibbonControls Controls { get; }
    }

    public class ADXRibbonGroup : ADXRibbonControl
    {
        public ADXRibbonGroup(IContainer container)
            : base(container)
        {
            Controls = new ADXRibbonControls(this);
        }

        public ADXRibbonControls Controls { get; }

        public Color ImageTransparentColor { get; set; }
    }

    public class ADXRibbonContextMenu : ADXRibbonControl
    {
        public ADXRibbonContextMenu(IContainer container)
            : base(container)
        {
            Controls = new ADXRibbonControls(this);
        }

        /// <summary>Names such as "Outlook.Explorer.ContextMenuMailItem"; the last part is the Office idMso.</summary>
        public List<string> ContextMenuNames { get; } = new List<string>();

        public ADXRibbonControls Controls { get; }
    }

    public class ADXRibbonMenuSeparator : ADXRibbonControl
    {
        public ADXRibbonMenuSeparator(IContainer container)
            : base(container)
        {
        }
    }

    public class ADXRibbonButton : ADXRibbonControl
    {
        private bool enabled = true;

        public ADXRibbonButton(IContainer container)
            : base(container)
        {
        }

        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>Raised just before a property the ribbon shows takes a new value.</summary>
        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (value == enabled)
                {
                    return;
                }
                RaisePropertyChanging(ADXRibbonControlPropertyType.Enabled, value);
                enabled = value;
            }
        }

        /// <summary>Index into ImageList.</summary>
        public int Image { get; set; } = -1;

        public ImageList ImageList { get; set; }

        public Color ImageTransparentColor { get; set; }

        public string ScreenTip { get; set; }

        public ADXRibbonXControlSize Size { get; set; }

        /// <summary>
        /// Asks the loaded ribbon to query this button again, so a changed Enabled shows. Before the
        /// ribbon has loaded there is nothing to refresh: Office reads the current state on load.
        /// </summary>
        public void Invalidate()
        {
            Module?.RibbonUI?.InvalidateControl(Id);
        }

        internal void RaisePropertyChanging(ADXRibbonControlPropertyType propertyType, object value)
        {
            var args = new ADXRibbonPropertyChangingEventArgs(propertyType, value);
            RunHandler(() => PropertyChanging?.Invoke(this, args));
        }

        internal void RaiseOnClick(IRibbonControl control)
        {
            RunHandler(() => OnClick?.Invoke(this, control, false));
        }

        // Once connected, a throwing handler goes to the module's OnError, as any add-in handler's
        // exception does; before that there is no module to report to.
        private void RunHandler(System.Action handler)
        {
            if (Module != null)
            {
                Module.RunHandler(handler);
            }
            else
            {
                handler();
            }
        }
    }
}
