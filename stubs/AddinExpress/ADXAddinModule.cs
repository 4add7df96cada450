// Stand-in for Add-in Express's AddinExpress.MSO, with only the members that the add-in and the
// stand-in Outlook host use. This file holds the add-in module: the add-in derives from it, and
// the stand-in Outlook host drives it through ConnectToHost, ClickRibbonButton,
// GetRibbonButtonCaptions, RaiseExplorerSelectionChange and DisconnectFromHost.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
    public class ADXAddinModule : Component
    {
        // The ribbon IDs Office passes to GetCustomUI for each ribbon, in the order Outlook loads them.
        private static readonly KeyValuePair<ADXRibbons, string>[] RibbonIds =
        {
            new KeyValuePair<ADXRibbons, string>(ADXRibbons.msrOutlookExplorer, "Microsoft.Outlook.Explorer"),
            new KeyValuePair<ADXRibbons, string>(ADXRibbons.msrOutlookMailRead, "Microsoft.Outlook.Mail.Read"),
        };

        private static readonly XNamespace CustomUI = "http://schemas.microsoft.com/office/2009/07/customui";

        private readonly Dictionary<string, string> loadedRibbonXml = new Dictionary<string, string>();
        private IContainer ownContainer;

        public event ADXError_EventHandler OnError;

        public event EventHandler AddinInitialize;

        public event EventHandler AddinStartupComplete;

        public event ADXRibbonBeforeCreate_EventHandler OnRibbonBeforeCreate;

        public event ADXRibbonBeforeLoad_EventHandler OnRibbonBeforeLoad;

        public event ADXRibbonLoaded_EventHandler OnRibbonLoaded;

        public string AddinName { get; set; }

        /// <summary>Whether an error no OnError handler marked handled is shown in a message box.</summary>
        public bool DisplayAlerts { get; set; } = true;

        public bool RegisterForAllUsers { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        /// <summary>The Office application object; null until the host connects.</summary>
        public object HostApplication { get; private set; }

        /// <summary>Host-facing: the loaded ribbon; null until OnRibbonLoaded is raised.</summary>
        public IRibbonUI RibbonUI { get; private set; }

        /// <summary>
        /// The container the designer adds the add-in's components to. Modules override it to return
        /// their designer's container; this one only keeps the base usable on its own.
        /// </summary>
        public virtual IContainer GetContainer()
        {
            if (ownContainer == null)
            {
                ownContainer = new Container();
            }
            return ownContainer;
        }

        /// <summary>Called once the host application object is available in HostApplication.</summary>
        protected virtual void OnHostApplicationInitialized()
        {
        }

        /// <summary>Takes the add-in's controls out of the host UI: the ribbon is forgotten, so nothing refreshes them.</summary>
        public virtual void UninstallControls()
        {
            RibbonUI = null;
            loadedRibbonXml.Clear();
        }

        /// <summary>
        /// Registers the add-in with Outlook under the current user, as the COM registration function
        /// does. Being static it cannot read the instance's RegisterForAllUsers, so it uses HKCU.
        /// </summary>
        public static void ADXRegister(Type t)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AddinsKeyPath(t)))
            {
                key.SetValue("FriendlyName", t.FullName);
                // 3: load at startup.
                key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(AddinsKeyPath(t), false);
        }

        private static string AddinsKeyPath(Type t)
        {
            var progId = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
            return @"Software\Microsoft\Office\Outlook\Addins\" + (progId?.Value ?? t.FullName);
        }

        /// <summary>
        /// Host-facing: starts the add-in as Outlook loading it does. The ribbons are built and loaded
        /// first, then the module learns the host, then initialization and startup complete.
        /// </summary>
        /// <param name="ribbonUI">The host's ribbon, to see Invalidate calls; null for one that ignores them.</param>
        public void ConnectToHost(object hostApplication, IRibbonUI ribbonUI = null)
        {
            HostApplication = hostApplication;
            foreach (ADXRibbonControl control in Components<ADXRibbonControl>())
            {
                control.Module = this;
            }

            foreach (KeyValuePair<ADXRibbons, string> ribbon in RibbonIds.Where(r => UsesRibbon(r.Key)))
            {
                RunHandler(() => OnRibbonBeforeCreate?.Invoke(this, ribbon.Value));
                // The XML is built after BeforeCreate, so controls changed there are included.
                var args = new ADXRibbonBeforeLoadEventArgs(ribbon.Value, BuildRibbonXml(ribbon.Key));
                RunHandler(() => OnRibbonBeforeLoad?.Invoke(this, args));
                loadedRibbonXml[ribbon.Value] = args.Xml;
            }
            // Office calls onLoad once for the add-in, not once per ribbon.
            RibbonUI = ribbonUI ?? new NoRibbonUI();
            RunHandler(() => OnRibbonLoaded?.Invoke(this, RibbonUI));

            RunHandler(OnHostApplicationInitialized);
            RunHandler(() => AddinInitialize?.Invoke(this, EventArgs.Empty));
            RunHandler(() => AddinStartupComplete?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Host-facing: the ribbon XML Office loaded for a ribbon ID, after OnRibbonBeforeLoad; null if none.</summary>
        public string GetRibbonXml(string ribbonId)
        {
            return loadedRibbonXml.TryGetValue(ribbonId, out string xml) ? xml : null;
        }

        /// <summary>
        /// Host-facing: the user clicks the button with this Id in the window given as context.
        /// Returns whether OnClick was raised, which happens only when the button is Enabled.
        /// </summary>
        public bool ClickRibbonButton(string id, object context)
        {
            ADXRibbonButton button = RibbonButton(id);
            if (button.Parent is ADXRibbonContextMenu)
            {
                // A context menu button is only reachable by opening the menu, which makes Office
                // ask whether it is visible; add-ins compute its state at that moment.
                button.RaisePropertyChanging(ADXRibbonControlPropertyType.Visible, true);
            }
            if (!button.Enabled)
            {
                return false;
            }
            button.RaiseOnClick(new RibbonControl(id, context));
            return true;
        }

        /// <summary>Host-facing: the caption of the button with this Id, and that of the group or context menu holding it.</summary>
        public string[] GetRibbonButtonCaptions(string id)
        {
            ADXRibbonButton button = RibbonButton(id);
            return new[] { button.Caption, button.Parent?.Caption };
        }

        private ADXRibbonButton RibbonButton(string id)
        {
            return Components<ADXRibbonButton>().FirstOrDefault(b => b.Id == id)
                ?? throw new ArgumentException("No ribbon button has the Id '" + id + "'.", nameof(id));
        }

        /// <summary>Host-facing: the selection in this Explorer changed.</summary>
        public void RaiseExplorerSelectionChange(object explorer)
        {
            foreach (ADXOutlookAppEvents events in Components<ADXOutlookAppEvents>())
            {
                RunHandler(() => events.RaiseExplorerSelectionChange(explorer));
            }
        }

        /// <summary>Host-facing: Outlook quits. Quit is raised, then the module is disposed.</summary>
        public void DisconnectFromHost()
        {
            foreach (ADXOutlookAppEvents events in Components<ADXOutlookAppEvents>())
            {
                RunHandler(events.RaiseQuit);
            }
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The module holds the only reference the add-in has to Outlook's application object.
                if (HostApplication != null && Marshal.IsComObject(HostApplication))
                {
                    Marshal.ReleaseComObject(HostApplication);
                }
                HostApplication = null;
                RibbonUI = null;
                ownContainer?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs an add-in event handler. An exception escaping it goes to OnError instead of to Office;
        /// one no handler marks handled is shown (DisplayAlerts) or traced.
        /// </summary>
        internal void RunHandler(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                var args = new ADXErrorEventArgs(ex);
                OnError?.Invoke(args);
                if (args.Handled)
                {
                    return;
                }
                if (DisplayAlerts)
                {
                    MessageBox.Show(ex.ToString(), AddinName);
                }
                else
                {
                    Trace.TraceError("{0}: {1}", AddinName, ex);
                }
            }
        }

        private IEnumerable<T> Components<T>()
        {
            // A copy, as handlers may dispose components while the caller iterates.
            return GetContainer().Components.OfType<T>().ToList();
        }

        private bool UsesRibbon(ADXRibbons ribbon)
        {
            return Components<ADXRibbonControl>().Any(c => (c is ADXRibbonTab || c is ADXRibbonContextMenu) && (c.Ribbons & ribbon) != 0);
        }

        /// <summary>
        /// The customUI markup for one ribbon, naming its tabs, groups and buttons by Id and Caption.
        /// Tabs and buttons carry the getVisible/getEnabled callbacks, as their state is queried at run time.
        /// </summary>
        private string BuildRibbonXml(ADXRibbons ribbon)
        {
            var tabs = new XElement(CustomUI + "tabs");
            var contextMenus = new XElement(CustomUI + "contextMenus");
            foreach (ADXRibbonTab tab in Components<ADXRibbonTab>().Where(t => (t.Ribbons & ribbon) != 0))
            {
                tabs.Add(new XElement(CustomUI + "tab",
                    new XAttribute(string.IsNullOrEmpty(tab.IdMso) ? "id" : "idMso", string.IsNullOrEmpty(tab.IdMso) ? tab.Id : tab.IdMso),
                    new XAttribute("label", tab.Caption ?? string.Empty),
                    new XAttribute("getVisible", "getVisible_Callback"),
                    tab.Controls.Select(ControlXml)));
            }
            foreach (ADXRibbonContextMenu menu in Components<ADXRibbonContextMenu>().Where(m => (m.Ribbons & ribbon) != 0))
            {
                foreach (string name in menu.ContextMenuNames)
                {
                    contextMenus.Add(new XElement(CustomUI + "contextMenu",
                        new XAttribute("idMso", name.Substring(name.LastIndexOf('.') + 1)),
                        menu.Controls.Select(ControlXml)));
                }
            }
            var customUI = new XElement(CustomUI + "customUI",
                new XAttribute("onLoad", "ribbonLoaded_Callback"),
                new XElement(CustomUI + "ribbon", tabs));
            if (contextMenus.HasElements)
            {
                customUI.Add(contextMenus);
            }
            return customUI.ToString();
        }

        private static XElement ControlXml(ADXRibbonControl control)
        {
            switch (control)
            {
                case ADXRibbonGroup group:
                    return new XElement(CustomUI + "group",
                        new XAttribute("id", group.Id),
                        new XAttribute("label", group.Caption ?? string.Empty),
                        group.Controls.Select(ControlXml));
                case ADXRibbonButton button:
                    return new XElement(CustomUI + "button",
                        new XAttribute("id", button.Id),
                        new XAttribute("label", button.Caption ?? string.Empty),
                        new XAttribute("screentip", button.ScreenTip ?? string.Empty),
                        new XAttribute("size", button.Size == ADXRibbonXControlSize.RibbonControlSizeLarge ? "large" : "normal"),
                        new XAttribute("getEnabled", "getEnabled_Callback"),
                        new XAttribute("onAction", "onAction_Callback"));
                case ADXRibbonMenuSeparator separator:
                    return new XElement(CustomUI + "menuSeparator", new XAttribute("id", separator.Id));
                default:
                    return new XElement(CustomUI + "control", new XAttribute("id", control.Id ?? string.Empty));
            }
        }

        private sealed class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id, object context)
            {
                Id = id;
                Context = context;
            }

            public string Id { get; }

            public object Context { get; }
        }

        // Nothing draws a ribbon when the host brings none, so a refresh has nothing to redraw.
        private sealed class NoRibbonUI : IRibbonUI
        {
            public void InvalidateControl(string controlID)
            {
            }
        }
    }
}
