using System.Collections.Generic;
using System.Windows.Forms;

namespace PhishAlert
{
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
  public partial class AddinModule
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component initialization
    ///<summary>
    /// Required method for Add-in Express designer support.
    /// Do not use code editor to modify contents of this method.
    ///</summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
      this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
      this.adxRibbonTabExplorer = new AddinExpress.MSO.ADXRibbonTab(this.components);
      this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
      this.adxRBExplorerReportPhishing = new AddinExpress.MSO.ADXRibbonButton(this.components);
      this.imageList32 = new System.Windows.Forms.ImageList(this.components);
      this.adxRibbonContextMenu1 = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
      this.adxRibbonMenuSeparator1 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
      this.adxRBContextReportPhishing = new AddinExpress.MSO.ADXRibbonButton(this.components);
      this.imageList16 = new System.Windows.Forms.ImageList(this.components);
      this.adxRibbonTabInspector = new AddinExpress.MSO.ADXRibbonTab(this.components);
      this.adxRibbonGroup2 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
      this.adxRBInspectorReportPhishing = new AddinExpress.MSO.ADXRibbonButton(this.components);
      // 
      // adxRibbonTabExplorer
      // 
      this.adxRibbonTabExplorer.Caption = "Home";
      this.adxRibbonTabExplorer.Controls.Add(this.adxRibbonGroup1);
      this.adxRibbonTabExplorer.Id = "adxRibbonTab_5d28e06812ac420fa5f3075c6def7f38";
      this.adxRibbonTabExplorer.IdMso = "TabMail";
      this.adxRibbonTabExplorer.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      // 
      // adxRibbonGroup1
      // 
      this.adxRibbonGroup1.Caption = "-";
      this.adxRibbonGroup1.Controls.Add(this.adxRBExplorerReportPhishing);
      this.adxRibbonGroup1.Id = "adxRibbonGroup_bd8c038968324074810a4b490fcfd43e";
      this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      // 
      // adxRBExplorerReportPhishing
      // 
      this.adxRBExplorerReportPhishing.Caption = "Phish Alert";
      this.adxRBExplorerReportPhishing.Id = "adxRibbonButton_3b85e347baf34f0b9482efb883cee5b6";
      this.adxRBExplorerReportPhishing.Image = 0;
      this.adxRBExplorerReportPhishing.ImageList = this.imageList32;
      this.adxRBExplorerReportPhishing.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.adxRBExplorerReportPhishing.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      this.adxRBExplorerReportPhishing.ScreenTip = "Report this email as a phishing attempt";
      this.adxRBExplorerReportPhishing.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
      this.adxRBExplorerReportPhishing.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.AdxRBExplorerReportPhishing_OnClick);
      // 
      // imageList32
      // 
      this.imageList32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList32.ImageStream")));
      this.imageList32.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList32.Images.SetKeyName(0, "32x32-16.png");
      this.imageList32.Images.SetKeyName(1, "32x32-16.png");
      // 
      // adxRibbonContextMenu1
      // 
      this.adxRibbonContextMenu1.ContextMenuNames.AddRange(new string[] {
            "Outlook.Explorer.ContextMenuMailItem"});
      this.adxRibbonContextMenu1.Controls.Add(this.adxRibbonMenuSeparator1);
      this.adxRibbonContextMenu1.Controls.Add(this.adxRBContextReportPhishing);
      this.adxRibbonContextMenu1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      // 
      // adxRibbonMenuSeparator1
      // 
      this.adxRibbonMenuSeparator1.Caption = "adxRibbonMenuSeparator1";
      this.adxRibbonMenuSeparator1.Id = "adxRibbonMenuSeparator_5de44c6097a14bdca528bc1ca7d3c7c5";
      this.adxRibbonMenuSeparator1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      // 
      // adxRBContextReportPhishing
      // 
      this.adxRBContextReportPhishing.Caption = "Phish Alert";
      this.adxRBContextReportPhishing.Id = "adxRibbonButton_6bac8f1d530c43198baa08b410575d37";
      this.adxRBContextReportPhishing.Image = 0;
      this.adxRBContextReportPhishing.ImageList = this.imageList16;
      this.adxRBContextReportPhishing.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.adxRBContextReportPhishing.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      this.adxRBContextReportPhishing.ScreenTip = "Report this email as a phishing attempt";
      this.adxRBContextReportPhishing.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.AdxRBContextReportPhishing_OnClick);
      // 
      // imageList16
      // 
      this.imageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList16.ImageStream")));
      this.imageList16.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList16.Images.SetKeyName(0, "16x16-16.png");
      this.imageList16.Images.SetKeyName(1, "16x16-16.png");
      // 
      // adxRibbonTabInspector
      // 
      this.adxRibbonTabInspector.Caption = "adxRibbonTab1";
      this.adxRibbonTabInspector.Controls.Add(this.adxRibbonGroup2);
      this.adxRibbonTabInspector.Id = "adxRibbonTab_02f231940eac4fedb2bff9af63a2ca49";
      this.adxRibbonTabInspector.IdMso = "TabReadMessage";
      this.adxRibbonTabInspector.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
      // 
      // adxRibbonGroup2
      // 
      this.adxRibbonGroup2.Caption = "-";
      this.adxRibbonGroup2.Controls.Add(this.adxRBInspectorReportPhishing);
      this.adxRibbonGroup2.Id = "adxRibbonGroup_8df77bf06656431189a786433819e75c";
      this.adxRibbonGroup2.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.adxRibbonGroup2.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
      // 
      // adxRBInspectorReportPhishing
      // 
      this.adxRBInspectorReportPhishing.Caption = "Phish Alert";
      this.adxRBInspectorReportPhishing.Id = "adxRibbonButton_6d619707088c4e3991ca9601bc074e46";
      this.adxRBInspectorReportPhishing.Image = 0;
      this.adxRBInspectorReportPhishing.ImageList = this.imageList32;
      this.adxRBInspectorReportPhishing.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.adxRBInspectorReportPhishing.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
      this.adxRBInspectorReportPhishing.ScreenTip = "Report this email as a phishing attempt";
      this.adxRBInspectorReportPhishing.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
      this.adxRBInspectorReportPhishing.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.AdxRBInspectorReportPhishing_OnClick);

      // 
      // AddinModule
      // 
      this.AddinName = "Phish Alert";
      this.DisplayAlerts = false;
      this.RegisterForAllUsers = true;
			this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
		}
		#endregion

		private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;
    private AddinExpress.MSO.ADXRibbonTab adxRibbonTabExplorer;
    private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
    private AddinExpress.MSO.ADXRibbonContextMenu adxRibbonContextMenu1;
    private AddinExpress.MSO.ADXRibbonButton adxRBContextReportPhishing;
    private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator1;
    private System.Windows.Forms.ImageList imageList32;
		private ImageList imageList16;
    private AddinExpress.MSO.ADXRibbonTab adxRibbonTabInspector;
    private AddinExpress.MSO.ADXRibbonButton adxRBExplorerReportPhishing;
    public AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup2;
    public AddinExpress.MSO.ADXRibbonButton adxRBInspectorReportPhishing;
  }
}
