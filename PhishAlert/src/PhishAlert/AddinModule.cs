/*
 * Connects Add-in Express host events to logging, one-time settings loading, ribbon customization
 * and reporting of the selected Outlook item. The constructor creates the logger, hooks assembly
 * resolution, builds the designer components and subscribes the lifecycle handlers. On
 * AddinInitialize it captures the active window handle and, once, loads settings that replace the
 * designer's icons and captions. When a ribbon loads, its load time is logged and a cancellable
 * background initialization is started; Outlook's Quit cancels it. Selection and context-menu
 * events set whether the report buttons are enabled, and each click passes the active explorer or
 * inspector to OP.ItemSubmitter along with the captured handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

using AddinExpress.MSO;

using Microsoft.Office.Interop.Outlook;

using Exception = System.Exception;
using Application = System.Windows.Forms.Application;
using Common.AssemblyBindingRedirect;
using Logging.Api;

namespace PhishAlert
{
    [ComVisible(true), Guid("D6706A1B-6BBA-4E58-A82D-C443F328D9C7"), ProgId("PhishAlert.AddinModule"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  public partial class AddinModule : ADXAddinModule
  {
    private static Logging.Api.ILogger? Logger;
    /// <summary>
    /// Null until InitializationThread_Start runs, so InitializationThread_Stop returns early if
    /// Outlook quits before any ribbon has loaded.
    /// </summary>
    private CancellationTokenSource? stopPlugins_cancellationTokenSource;
    /// <summary>
    /// Kept so that InitializationThread_Stop can call EndStop on the same starter it launched.
    /// </summary>
    private OP.Initialization_ThreadStarter? initialization_ThreadStarter;
    #region AddinModule

    /// <summary>
    /// The logger is created first so that failures in the steps below can be logged, and the
    /// assembly resolve handler is attached before any designer component is created.
    /// </summary>
    public AddinModule()
    {
      // The outer catch swallows every exception, including a failure to create the logger, so the
      // constructor never throws back to the host.
      try
      {
        Logger = InitializeAndGetLogger();
        Logger.Information(">>");
        try
        {
          AppDomain.CurrentDomain.AssemblyResolve += AssemblyBindingRedirect.CurrentDomain_AssemblyResolve;
          Application.EnableVisualStyles();
          InitializeComponent();

          // These subscriptions must come after InitializeComponent, because adxOutlookEvents is
          // only created there and would still be null before it.
          OnError += AddinModule_OnError;
          AddinInitialize += AddinModule_AddinInitialize;
          AddinStartupComplete += AddinModule_AddinStartupComplete;
          OnRibbonBeforeCreate += AddinModule_OnRibbonBeforeCreate;
          OnRibbonBeforeLoad += AddinModule_OnRibbonBeforeLoad;
          OnRibbonLoaded += AddinModule_OnRibbonLoaded;
          adxOutlookEvents.Quit += AdxOutlookEvents_Quit;
        }
        catch (Exception ex)
        {
          Logger.Error("Unhandled exception.", ex);
        }
        Logger.Information("<<");
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// The backend directory is set before the logger is requested, so log output goes to the
    /// debug-logs path from the first message on.
    /// </summary>
    private static Logging.Api.ILogger InitializeAndGetLogger()
    {
      new Logging.Backend.LogBackendStore().SetDirectory(new BrandingNS.ProductPaths().GetDirectoryPath(BrandingNS.ProductPathSymbolicName.DATADIR_DebugLogs));
      // DeclaringType here is AddinModule, so the logger is named after this class.
      return Logging.Api.LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    /// <summary>
    /// COM registration and unregistration are delegated to Add-in Express; the designer sets
    /// RegisterForAllUsers.
    /// </summary>
    [ComRegisterFunction]
    public static void AddinRegister(Type t)
    {
      ADXRegister(t);
    }
    [ComUnregisterFunction]
    public static void AddinUnregister(Type t)
    {
      ADXUnregister(t);
    }
    #endregion

    /// <summary>
    /// OutlookApp is only usable once the host is initialized, which is why the UI language is read
    /// here and not in the constructor.
    /// </summary>
    protected override void OnHostApplicationInitialized()
    {
      base.OnHostApplicationInitialized();
      Internationalization.LanguageIDComputer.LcidOfOutlook = GetLanguageID(OutlookApp);
      Logger!.Debug($"officeLanguageID {Internationalization.LanguageIDComputer.LcidOfOutlook}. Windows language '{Thread.CurrentThread.CurrentCulture}'. Windows UI language '{Thread.CurrentThread.CurrentUICulture}'.");
    }

    /// <summary>
    /// Returns 0 when Outlook exposes no LanguageSettings; otherwise returns the UI language ID and
    /// releases the COM object in the finally block, even if the indexer throws.
    /// </summary>
    private int GetLanguageID(_Application outlookApp)
    {
      Microsoft.Office.Core.LanguageSettings languageSettings = outlookApp.LanguageSettings;
      if (languageSettings == null)
        return 0;
      try
      {
        return languageSettings[Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI];
      }
      finally
      {
        Marshal.ReleaseComObject(languageSettings);
      }
    }

    /// <summary>
    /// Setting Handled tells Add-in Express the error has been dealt with; the only handling done
    /// here is logging it.
    /// </summary>
    private void AddinModule_OnError(ADXErrorEventArgs e)
    {
      e.Handled = true;
      Exception ex = e.ADXError;
      Logger!.Error(ex);
    }

    private void AddinModule_OnRibbonBeforeLoad(object sender, ADXRibbonBeforeLoadEventArgs e)
    {
      try
      {
        Logger!.Debug(">>");
        // Only the read-message ribbon is rewritten; the tab ID passed matches the IdMso of the
        // inspector tab in the designer. If SetTabVisible throws, e.Xml is left unchanged.
        if (e.RibbonId == "Microsoft.Outlook.Mail.Read")
        {
          Logger.Debug($"XML Before {e.Xml}");
          e.Xml = new OP.RibbonXmlModifier().SetTabVisible(e.Xml, "TabReadMessage");
          Logger.Debug($"XML After {e.Xml}");
        }
        else
        {
          Logger.Debug("RibbonId: " + e.RibbonId + ".");
        }
        Logger.Debug("<<");
      }
      catch (Exception ex)
      {
        Logger!.Error("Error setting tab '" + e.RibbonId + "'.", ex);
      }
    }

    private void AddinModule_AddinInitialize_PartTwo()
    {
      Logger!.Debug(">>");

      // This guard makes repeated calls, such as the one from SubmitItem_ForTests, return without
      // reloading settings or subscribing the handlers a second time.
      if (wasPABInitializationSuccessful)
        return;// Initialization of stuff already done.
      try
      {
        PhishAlertSettingCache.Instance.LoadFromStore();

        Logger.Debug("'" + Logging.OP.ToStringConverter.ToStringForLogging(PhishAlertSettingCache.Instance.PhishAlertSetting) + "'");

        // Set the tools icon.
        try
        {
          // An icon is replaced only when both its name and its image buffer are non-empty. Slot 0
          // is the image index used by the buttons, and any decoding error leaves the designer
          // icons in place.
          if (!string.IsNullOrEmpty(PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.icon16) && PhishAlertSettingCache.Instance.PhishAlertSetting.Icon16ImageBuffer.Length > 0)
          {
            // The stream is not disposed because Image.FromStream needs it to stay open for as
            // long as the image is in use.
            MemoryStream ms = new(PhishAlertSettingCache.Instance.PhishAlertSetting.Icon16ImageBuffer);
            imageList16.Images[0] = Image.FromStream(ms, true);
          }
          if (!string.IsNullOrEmpty(PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.icon32) && PhishAlertSettingCache.Instance.PhishAlertSetting.Icon32ImageBuffer.Length > 0)
          {
            MemoryStream ms = new(PhishAlertSettingCache.Instance.PhishAlertSetting.Icon32ImageBuffer);
            imageList32.Images[0] = Image.FromStream(ms, true);
          }
        }
        catch
        {
        }

        _supportedObjectTypes.Add(OlObjectClass.olMail);
        _supportedObjectTypes.Add(OlObjectClass.olMeetingRequest);

        Logger.Information("Add-in module initializing.");
        Logger.Information("Outlook Version: " + OutlookApp.Version + ".");

        // These handlers are subscribed only after settings load, so they never run before
        // initialization.
        adxRBContextReportPhishing.PropertyChanging += AdxRBContextReportPhishing_PropertyChanging;
        adxOutlookEvents.ExplorerSelectionChange += AdxOutlookEvents_ExplorerSelectionChange;

        try
        {
          // If reading the settings fails partway through, the remaining controls keep their
          // designer captions and the error is logged below.
          adxRBContextReportPhishing.Caption = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.report_button_text;
          adxRBContextReportPhishing.ScreenTip = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.report_button_text;
          adxRBExplorerReportPhishing.Caption = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.report_button_text;
          adxRBExplorerReportPhishing.ScreenTip = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.report_button_text;
          adxRBInspectorReportPhishing.Caption = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.report_button_text;
          adxRBInspectorReportPhishing.ScreenTip = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.report_button_text;

          adxRibbonGroup2.Caption = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.report_group_text;
          adxRibbonGroup1.Caption = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.report_group_text;
        }
        catch (Exception ex)
        {
          Logger.Error("Add-in module failed to initialize", ex);
        }

        // Set even if the caption step above failed, because that error is caught separately; it
        // stays false only if loading settings throws.
        wasPABInitializationSuccessful = true;
        Logger.Information("Add-in module initialized succesfully.");
      }
      catch (Exception ex)
      {
        Logger!.Error(ex);
      }
      Logger.Debug("<<");
    }


    private void AdxOutlookEvents_Quit(object? sender, EventArgs e)
    {
      Logger!.Debug(">>");
      InitializationThread_Stop();
      Logger.Debug("<<");
    }

    private void AddinModule_AddinInitialize(object sender, EventArgs e)
    {
      Logger!.Debug(">>");
      // GetActiveWindow returns the active window attached to the calling thread. This handle is
      // later passed to every OP.ItemSubmitter.
      activeWindowHwnd = Pinvoke.User32Dll.NativeMethods.GetActiveWindow();
      AddinModule_AddinInitialize_PartTwo();
      Logger.Debug($"<< activeWindowHwnd {activeWindowHwnd}");
    }

    /// <summary>
    /// Field initializers run before the constructor body, so the startup duration also includes
    /// constructor time.
    /// </summary>
    readonly DateTime addinStartTimestamp = DateTime.UtcNow;
    DateTime ribbonStartTimestamp;
    bool wasPABInitializationSuccessful = false;
    private List<OlObjectClass> _supportedObjectTypes = new List<OlObjectClass>();
    private nint activeWindowHwnd;

    private void AddinModule_OnRibbonBeforeCreate(object? sender, string? ribbonId)
    {
      // Stored for OnRibbonLoaded, which reports the elapsed time; for example, a create at 0 ms
      // and a load at 250 ms logs 250 ms.
      ribbonStartTimestamp = DateTime.UtcNow;
      Logger!.Debug("<<");
    }

    private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
    {
      double durationInMs = (DateTime.UtcNow - addinStartTimestamp).TotalMilliseconds;
      Logger!.Information($">> Outlook add-in done starting in {durationInMs} ms.");
    }

    private void AddinModule_OnRibbonLoaded(object sender, IRibbonUI ribbon)
    {
      double durationInMs = (DateTime.UtcNow - ribbonStartTimestamp).TotalMilliseconds;
      Logger!.Information($">> Outlook ribbon done starting in {durationInMs} ms.");

      // The background initialization starts only after a ribbon has loaded.
      InitializationThread_Start();
    }

    private void InitializationThread_Start()
    {
      Logger!.Debug(">>");
      stopPlugins_cancellationTokenSource = new CancellationTokenSource();
      initialization_ThreadStarter = new OP.Initialization_ThreadStarter(stopPlugins_cancellationTokenSource.Token);
      initialization_ThreadStarter.Start(null);
      Logger.Debug("<<");
    }

    /// <summary>
    /// The thread is cancelled through the token and given 100 ms before EndStop is called on the
    /// starter.
    /// </summary>
    private void InitializationThread_Stop()
    {
      Logger!.Debug(">>");
      if (stopPlugins_cancellationTokenSource is null)
        return;
      stopPlugins_cancellationTokenSource.Cancel();
      Thread.Sleep(100);
      initialization_ThreadStarter?.EndStop();
      Logger.Debug("<<");
    }

    private void AdxOutlookEvents_ExplorerSelectionChange(object? sender, object explorer)
    {
      Logger!.Debug(">>");
      try
      {
        Folder currentFolder = (Folder)((Microsoft.Office.Interop.Outlook.Explorer)explorer).CurrentFolder;
        // Returns early for a missing folder or one whose default item type is not mail, leaving
        // the button's enabled state as it was.
        if (currentFolder == null)
          return;
        if (currentFolder.DefaultItemType != OlItemType.olMailItem)
          return;
        if (new OP.ConversationAndSelection().IsSelectionSupported(OutlookApp.ActiveExplorer(), false))
        {
          adxRBExplorerReportPhishing.Enabled = true;
        }
        else
        {
          adxRBExplorerReportPhishing.Enabled = false;
        }
        // Invalidate makes the ribbon re-read the button's state so that the new Enabled value is
        // shown.
        adxRBExplorerReportPhishing.Invalidate();
      }
      catch (Exception ex)
      {
        Logger!.Error(ex);
      }
    }

    /// <summary>
    /// The container is created lazily if the designer has not yet set one, so callers never
    /// receive null.
    /// </summary>
    public override IContainer GetContainer()
    {
      if (components == null)
        components = new Container();
      return components;
    }

    public override void UninstallControls()
    {
      base.UninstallControls();
    }

    /// <summary>
    /// Null whenever the host is not an Outlook _Application, because the cast uses "as".
    /// </summary>
    public _Application OutlookApp => HostApplication as _Application;

    /// <summary>
    /// The context-menu and explorer buttons do the same work: both submit from the active
    /// explorer.
    /// </summary>
    private void AdxRBContextReportPhishing_OnClick(object sender, IRibbonControl control, bool pressed)
    {
      Logger!.Debug(">>");
      try
      {
        Logger.Information($">> sender '{sender.GetType()} : {sender}'");
        new OP.ItemSubmitter(activeWindowHwnd).SubmitItem_ActiveExplorer(OutlookApp.ActiveExplorer());
      }
      catch (Exception ex)
      {
        Logger!.Error(ex);
      }
    }

    private void AdxRBContextReportPhishing_PropertyChanging(object sender, ADXRibbonPropertyChangingEventArgs e)
    {
      Logger!.Debug(">>");
      try
      {
        // Enabled is only recomputed when the menu item is about to become visible, so each time
        // the context menu opens it reflects the current selection.
        if (e.PropertyType == ADXRibbonControlPropertyType.Visible &&
            (bool)e.Value)
        {
          if (new OP.ConversationAndSelection().IsSelectionSupported(OutlookApp.ActiveExplorer(), false))
          {
            adxRBContextReportPhishing.Enabled = true;
            adxRBContextReportPhishing.Invalidate();
          }
          else
          {
            adxRBContextReportPhishing.Enabled = false;
            adxRBContextReportPhishing.Invalidate();
          }
        }
      }
      catch (Exception ex)
      {
        Logger!.Error(ex);
      }
    }

    private void AdxRBExplorerReportPhishing_OnClick(object sender, IRibbonControl control, bool pressed)
    {
      Logger!.Debug(">>");
      try
      {
        Logger.Information($">> sender '{sender.GetType()} : {sender}'");
        new OP.ItemSubmitter(activeWindowHwnd).SubmitItem_ActiveExplorer(OutlookApp.ActiveExplorer());
      }
      catch (Exception ex)
      {
        Logger!.Error(ex);
      }
    }

    private void AdxRBInspectorReportPhishing_OnClick(object sender, IRibbonControl control, bool pressed)
    {
      Logger!.Debug(">>");
      try
      {
        Logger.Information($">> sender '{sender.GetType()} : {sender}'");
        // The inspector button reports the item open in the active inspector rather than the
        // explorer selection.
        new OP.ItemSubmitter(activeWindowHwnd).SubmitItem_ActiveInspector(OutlookApp.ActiveInspector());
      }
      catch (Exception ex)
      {
        Logger!.Error(ex);
      }
    }

    /// <summary>
    /// Runs the normal initialization path first, relying on the one-time guard, and then submits
    /// from the active explorer just as a button click would.
    /// </summary>
    public void SubmitItem_ForTests()
    {
      AddinModule_AddinInitialize(null!, null!);
      new OP.ItemSubmitter(activeWindowHwnd).SubmitItem_ActiveExplorer(OutlookApp.ActiveExplorer());
    }

    /// <summary>
    /// Disposes the designer components before the base class releases its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }
  }
}
