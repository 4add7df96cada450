/*
 * Removes an earlier install of the product before a new one runs, in two ways.
 * AlreadyInstalledProduct_DetectAndUninstall compares the DisplayVersion read by
 * WindowsRegistryAddRemovePrograms with the version given to its constructor, and uninstalls
 * Branding.MsiProductId when the installed version is lower.
 * ProductOfPreviousGenerationUninstaller finds a product by its display name and uninstalls it
 * when its version is below 2.0.0.0. Both show a Yes/No topmost box when shouldHideConsole is
 * true, uninstall without asking otherwise, and report a refusal through the
 * theUserDoesNotWantUpgrade out parameter. Both hand the removal to MsiUninstaller, which runs
 * msiexec through cmd.exe and treats an unknown product as success.
 */
using Shared;
using CAWithoutDependencies;
using Common.Dialog;
using Common.Msi;
using Common.Process;
using Common.WindowsRegistry;
using Logging;
using Logging.Api;
using System;
using NativeTypes = Pinvoke.User32Dll.NativeTypes;

namespace InstallerHandler
{
    class AlreadyInstalledProduct_DetectAndUninstall
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Compared against the installed DisplayVersion. It is parsed only when an installed
        /// version is found, so an invalid string is logged as an error at that point and does not
        /// fail here.
        /// </summary>
        private readonly string currentProductVersion;


        public AlreadyInstalledProduct_DetectAndUninstall(string currentProductVersion)
        {
            this.currentProductVersion = currentProductVersion;
        }


        /// <summary>
        /// Sets theUserDoesNotWantUpgrade to false first so it has a value on every path. It
        /// becomes true only when an older version is installed, the Yes/No box is shown, and the
        /// answer is not Yes. When shouldHideConsole is false, no question is asked and the
        /// uninstall runs directly. The uninstall always targets Branding.MsiProductId, not an ID
        /// read from the registry.
        /// </summary>
        public void Uninstall_ProductLessThanCurrentVersion(
            bool shouldHideConsole,
            out bool theUserDoesNotWantUpgrade)
        {
            Logger.Debug($">> {shouldHideConsole}");


            theUserDoesNotWantUpgrade = false;

            if (IsInstalled_ProductLessThanCurrentVersion())
            {
                bool uninstall = false;

                if (shouldHideConsole)
                {
                    // The box is shown only when the console is hidden. In runs where the console
                    // is shown, the old version is removed without asking.
                    string text = string.Format(InstallerHandler.Properties.Resources.ID_UserDoesNotWantUpgrade, BrandingNS.Branding.ProductName_Normal);

                    var topmostMessageBox = new TopmostMessageBox();
                    NativeTypes.MessageBoxResult result = topmostMessageBox.Show_Logged(
                        IntPtr.Zero,
                        text,
                        BrandingNS.Branding.ProductName_Normal,
                        NativeTypes.MessageBoxType.YesNo);

                    // Any result other than Yes counts as a refusal.
                    if (result == NativeTypes.MessageBoxResult.Yes)
                    {
                        uninstall = true;
                    }
                    else
                    {
                        // We will NOT uninstall.
                        theUserDoesNotWantUpgrade = true;
                    }
                }
                else
                {
                    uninstall = true;
                }

                if (uninstall)
                {
                    // A product ID that is not a GUID is logged and skipped inside MsiUninstaller;
                    // it is not thrown.
                    MsiUninstaller handler = new MsiUninstaller();
                    handler.UninstallProductWithMsiProductId(BrandingNS.Branding.MsiProductId);
                }
            }

            Logger.Debug($"<< user does not want to upgrade {theUserDoesNotWantUpgrade}");
        }


        private bool IsInstalled_ProductLessThanCurrentVersion()
        {
            bool isInstalled_UpdateToBeInstalled = false;

            WindowsRegistryAddRemovePrograms windowsRegistry = new WindowsRegistryAddRemovePrograms();
            string displayVersionAsString = windowsRegistry.ReadDisplayVersionAsString();


            // TryParse returns false for null, empty or non-numeric text, so a missing registry
            // value ends up here and is logged as not installed.
            if (!System.Version.TryParse(displayVersionAsString, out Version displayVersion))
            {
                Logger.Information(
                    $"The product with our MSI Product ID ('{BrandingNS.Branding.MsiProductId}') " +
                    $"is not installed.");
            }
            else
            {
                // Installed is less than current.

                if (!System.Version.TryParse(currentProductVersion, out Version version))
                {
                    Logger.Error(
                        $"Our current installer has invalid version '{currentProductVersion}'.");
                }
                else if (displayVersion < version)
                {
                    isInstalled_UpdateToBeInstalled = true;
                }
            }

            Logger.Debug(
                $"<< {isInstalled_UpdateToBeInstalled} displayVersionAsString '{displayVersionAsString}'");

            return isInstalled_UpdateToBeInstalled;
        }
    }



    /// <summary>
    /// Finds the product by its Add/Remove Programs display name and takes the MSI product ID from
    /// that lookup, so it does not depend on the branded product ID.
    /// </summary>
    class ProductOfPreviousGenerationUninstaller
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);


        public void Uninstall_ProductOfPreviousGeneration(
            bool shouldHideConsole,
            out bool theUserDoesNotWantUpgrade)
        {
            Logger.Debug($">> {shouldHideConsole}");


            theUserDoesNotWantUpgrade = false;


            // The DisplayName in the clean installer 1.2.5.229 was "Phish Alert".
            const string displayName = "Phish Alert";

            // A null or empty ID means no product with that display name was found, and nothing
            // further happens.
            string msiProductID = new WindowsRegistryAddRemovePrograms_ByDisplayName().GetMsiProductID_OfProductWithDisplayName(displayName);


            bool uninstall = false;
            if (!string.IsNullOrEmpty(msiProductID))
            {
                WindowsRegistryAddRemovePrograms windowsRegistry = new WindowsRegistryAddRemovePrograms(msiProductID);
                // A null version is only logged and leaves uninstall false.
                Version displayVersion = windowsRegistry.ReadDisplayVersionAsVersion();

                Logger.Information(
                    $"The product '{displayName}' is installed and has MSI Product ID '{msiProductID}' and DisplayVersion '{displayVersion}'.");

                if (displayVersion == null)
                {
                    Logger.Information(
                        $"The product with the MSI Product ID '{msiProductID}' is installed and does not have DisplayVersion.");
                }
                else if (displayVersion < new Version(2, 0, 0, 0))
                {
                    Logger.Information(
                        $"The product with the MSI Product ID '{msiProductID}' has DisplayVersion '{displayVersion}'.");

                    if (shouldHideConsole)
                    {
                        string text = string.Format(InstallerHandler.Properties.Resources.ID_UserDoesNotWantUpgrade, BrandingNS.Branding.ProductName_Normal);

                        var topmostMessageBox = new TopmostMessageBox();
                        NativeTypes.MessageBoxResult result = topmostMessageBox.Show_Logged(
                            IntPtr.Zero,
                            text,
                            BrandingNS.Branding.ProductName_Normal,
                            NativeTypes.MessageBoxType.YesNo);

                        if (result == NativeTypes.MessageBoxResult.Yes)
                        {
                            uninstall = true;
                        }
                        else
                        {
                            // We will NOT uninstall.
                            theUserDoesNotWantUpgrade = true;
                        }
                    }
                    else
                    {
                        uninstall = true;
                    }
                }
            }

            // uninstall can be true only when msiProductID was non-empty, so this call never
            // passes an empty ID.
            if (uninstall)
            {
                MsiUninstaller handler = new MsiUninstaller();
                handler.UninstallProductWithMsiProductId(msiProductID);
            }

            Logger.Debug($"<< user does not want to upgrade {theUserDoesNotWantUpgrade}");
        }
    }



    /// <summary>
    /// Uninstalls one MSI product by its product code. It runs msiexec /X with /qn (no UI) and a
    /// verbose /L*v log, launched through cmd.exe /c so that %TEMP% in the log path is expanded.
    /// </summary>
    class MsiUninstaller
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);


        public void UninstallProductWithMsiProductId(string msiProductId)
        {
            Logger.Debug($">> '{msiProductId}'");


            // Rejects any text that is not a GUID before the command line is built, so only GUID
            // text is placed inside the braces.
            if (!Guid.TryParse(msiProductId, out Guid _))
            {
                Logger.Error($"The MSI Product ID '{msiProductId}' is not valid.");
                return;
            }


            // REF: https://stackoverflow.com/questions/3216596/uninstall-programs-by-msi-product-code

            string cmdLine = $@"cmd.exe /c MsiExec.exe /X{{{msiProductId}}} /qn /L*v ""%TEMP%\poeuninstall.log""";


            // Starts from the shared list of msiexec exit codes treated as success and adds 1605,
            // so uninstalling a product that is already gone is not reported as a failure.
            var additionalSuccessExitStatuses = new MsiExitStatusLists().GetAdditionalSuccessExitStatuses();
            additionalSuccessExitStatuses.Add(1605); // ERROR_UNKNOWN_PRODUCT

            var clpStarter = new CommandLineProcessStarter();
            clpStarter.RunCommandLineStartingWithCmdexe(
                cmdLine,
                new CommandLineProcessStarterOptions { AdditionalSuccessExitStatuses = additionalSuccessExitStatuses });


            Logger.Debug($"<< '{msiProductId}'");
        }
    }
}
