/*
 * Runs the install action. It takes the proxy and license key from the command line or from the
 * backup left by an earlier uninstall, and checks the key with an add-in-installed API call. If
 * the key is accepted, it stores the key, deletes the backup, reports initialization, registers
 * the add-in and starts the Windows service. Interactive runs prompt for a missing key and give
 * two retries for an invalid one; silent runs show no dialog and write errors to the console. An
 * upgrade or --AllowOffline lets an unvalidated key through, and the method returns true only when
 * registration succeeded.
 */
using System;
using System.IO.IsolatedStorage;
using System.Reflection;
using BrandingNS;
using Common.Dialog;
using Common.String;
using Common.WindowsService;
using Configuration.Store;
using InstallerHelperUI;
using SelraNor.NonAutoupdate;
using Logging.Api;
using Logging.OP;
using PhishAlert;
using PhishAlert.OP;
using Pinvoke.User32Dll.NativeTypes;
using Shared;

namespace InstallerHelper.OP
{
    internal class ProductInstallOP
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool ActionForCommandLineInstall()
        {
            bool result = false;
            Logger.Debug(">>");
            CommandLineOfProgram commandLineOfProgram = new CommandLineOfProgram(Environment.CommandLine);
            string proxyServer = commandLineOfProgram.GetProxyServer();
            string proxyServerBak = new DataDirAndState().GetProxyServerFromDataBakDir();
            Logger.Debug("Proxy server from command line '" + proxyServer + "'. Proxy server from <DataDir>.bak '" + proxyServerBak + "'.");
            string proxyServerToBeStored = null;

            // The command-line proxy wins, and the backed-up proxy is reused only during an
            // upgrade. E.g. with no --ProxyServer, --ProductUpgrade "1" and a proxy in the backup,
            // the backup value is written. With neither, nothing is written and any existing proxy
            // file stays as it is.
            if (!string.IsNullOrEmpty(proxyServer))
            {
                proxyServerToBeStored = proxyServer;
            }
            else if (string.IsNullOrEmpty(proxyServer) && commandLineOfProgram.Is_ProductUpgrade() && !string.IsNullOrEmpty(proxyServerBak))
            {
                proxyServerToBeStored = proxyServerBak;
            }

            if (!string.IsNullOrEmpty(proxyServerToBeStored))
            {
                new StoreInDataDir(ProductPathSymbolicName.DATADIR_proxyDOTtxt).WriteString(proxyServerToBeStored);
            }

            string licenseKey = commandLineOfProgram.Get_LicenseKeyOrToken();
            string licenseKeyBak = new DataDirAndState().GetLicenseKeyFromDataBakDir();
            Logger.Debug("License key from command line '" + new StringForLoggingComputer().GetLicenseKeyOrTokenForLogging(licenseKey) + "'. License key from <DataDir>.bak '" + new StringForLoggingComputer().GetLicenseKeyOrTokenForLogging(licenseKeyBak) + "'.");
            string licenseKeyUsed = null;
            bool isCanceled = false;

            // A key given on the command line is used as is, with no prompt. Otherwise the
            // backed-up key is used directly when silent, or shown as the default in the dialog.
            if (!string.IsNullOrEmpty(licenseKey))
            {
                licenseKeyUsed = licenseKey;
            }
            else
            {
                licenseKeyUsed = licenseKeyBak;

                if (!commandLineOfProgram.IsSilent())
                {
                    LicenseKeyInputBoxResult licenseKeyInputBoxResult = new LicenseKeyInputBox().ShowDialog("Please enter your 34 character license key.", string.Empty, "QuadaVia Phish Alert Button", licenseKeyUsed);
                    licenseKeyUsed = this.ShortenLicenseKeyIfNeeded(licenseKeyInputBoxResult.LicenseKey);
                    // A cancel is only recorded here and the flow goes on; it takes effect when
                    // doInstallation is computed below.
                    isCanceled = licenseKeyInputBoxResult.DialogResult != System.Windows.Forms.DialogResult.OK;
                }
            }

            bool isValidLicenseKey = false;

            // An empty key skips validation entirely, so isValidLicenseKey stays false unless the
            // upgrade or offline rule below applies.
            if (!string.IsNullOrEmpty(licenseKeyUsed))
            {
                PhishAlertSettingCache.Instance.LoadFromStore();
                // Validation is one AddinInstalled call, and any error result counts as invalid,
                // whether the key is wrong or there is no connection. The settings cache is loaded
                // before that call.
                isValidLicenseKey = !new ApiAccess().ApiCall(ApiAccess.ApiType.AddinInstalled, licenseKeyUsed).IsError;

                if (!isValidLicenseKey && !commandLineOfProgram.IsSilent())
                {
                    // At most two more attempts. E.g. a wrong key followed by two wrong entries
                    // ends with isValidLicenseKey false after three API calls in all. The retry
                    // box starts empty instead of showing the rejected key.
                    const int countOfTries = 2;

                    for (int i = 1; i <= countOfTries; i++)
                    {
                        string message = "Could not validate the license key '" + licenseKeyUsed + "'." + Environment.NewLine + Environment.NewLine + "Please enter your 34 character license key.";
                        // The message contains the key, so the log copy is built separately
                        // through the logging formatter, given that key.
                        string messageForLog = new StringForLoggingComputer().GetStringForLogging(message, licenseKeyUsed);
                        LicenseKeyInputBoxResult licenseKeyInputBoxResult = new LicenseKeyInputBox().ShowDialog(message, messageForLog, "QuadaVia Phish Alert Button", string.Empty);
                        licenseKeyUsed = this.ShortenLicenseKeyIfNeeded(licenseKeyInputBoxResult.LicenseKey);
                        isCanceled = licenseKeyInputBoxResult.DialogResult != System.Windows.Forms.DialogResult.OK;

                        // A cancel stops retrying at once. An empty entry neither validates nor
                        // ends the loop; it only uses up one try.
                        if (licenseKeyInputBoxResult.DialogResult != System.Windows.Forms.DialogResult.OK)
                        {
                            break;
                        }

                        if (!string.IsNullOrEmpty(licenseKeyUsed))
                        {
                            isValidLicenseKey = !new ApiAccess().ApiCall(ApiAccess.ApiType.AddinInstalled, licenseKeyUsed).IsError;
                            if (isValidLicenseKey)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            if (!isValidLicenseKey)
            {
                // This turns a failed validation into acceptance even when the key is empty. E.g.
                // an upgrade with no key and no backup still goes ahead with licenseKeyUsed empty.
                if (commandLineOfProgram.Is_ProductUpgrade() || commandLineOfProgram.Is_AllowOffline())
                {
                    isValidLicenseKey = true;
                    Logger.Debug("isValidLicenseKey is false but is product upgrade is true or is allow offline is true. So we allow the product to be installed.");
                }
            }

            // A cancel in the key box ends the install, whatever let the key through. Set again
            // below by the registrator's result, so it also decides whether the service is started.
            bool doInstallation = isValidLicenseKey && !isCanceled;

            if (!doInstallation)
            {
                string messageBoxText = string.Empty;

                // The cancel message takes precedence, even when the key was also invalid.
                if (isCanceled)
                {
                    messageBoxText = "The installation was canceled.";
                }
                else
                {
                    messageBoxText = "Error! Could not validate the license key '" + licenseKeyUsed + "'." + Environment.NewLine + Environment.NewLine + "Possible reasons: " + "The license key is not correct or could not connect to the QuadaVia server." + Environment.NewLine + Environment.NewLine + "Possible solution: Make sure you are connected to the internet. " + "Run the installer again and provide a correct license key.";
                }

                string messageBoxTextForLogging = new StringForLoggingComputer().GetStringForLogging(messageBoxText, licenseKeyUsed);
                // Interactive runs get a topmost error box. Silent runs show the console window
                // that Main hid and write the error there without waiting.
                if (!commandLineOfProgram.IsSilent())
                {
                    new TopmostMessageBox().Show(IntPtr.Zero, messageBoxText, "QuadaVia Phish Alert Button", MessageBoxType.IconError);
                }
                else
                {
                    new Common.Console.ConsoleWindowHider().ShowConsoleWindow();
                    new ConsoleQuoteMessageBoxQuote().ShowError_DoNotWait(messageBoxText, messageBoxTextForLogging);
                }

                Logger.Error("Showed message box '" + messageBoxTextForLogging + "'.");
            }
            else
            {
                // The license file is written only when the key passed, or the upgrade/offline
                // rule let it through, and nothing was canceled.
                new StoreInDataDir(ProductPathSymbolicName.DATADIR_licenseDOTtxt).WriteString(licenseKeyUsed);
            }

            if (doInstallation)
            {
                // The backup is no longer needed here, because the key and proxy above have
                // already been read from it and stored.
                new DataDirAndState().DeleteDataBakDir();
                this.AddinInitializedAndStoreSettings();
                // From here the registrator's exit status decides the result; the initialization
                // call above only logs its errors.
                doInstallation = new Adxregistratorexe().Install();
            }

            if (doInstallation)
            {
                result = true;
                new WindowsServiceNonInstallController("poeopmanager").StartWindowsService();
            }

            Logger.Debug($"<< '{result}'");
            return result;
        }

        /// <summary>
        /// Errors from the initialization API call and the settings save are logged and swallowed,
        /// so they never stop registration.
        /// </summary>
        private void AddinInitializedAndStoreSettings()
        {
            try
            {
                new ApiCall_AddinInitialized_PhishAlertSetting_Saver().ApiCall_Improve_AndSave();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            Logger.Debug("<<");
        }

        /// <summary>
        /// Caps an entered key at its first 100 characters before it is checked or stored.
        /// </summary>
        private string ShortenLicenseKeyIfNeeded(string licenseKey)
        {
            return new ExtractorFromString().GetBeginning_Nothrow(licenseKey, 100);
        }
    }
}
