/*
 * Entry point of the installer wrapper. Main hides the console when /qn is absent, logs the
 * command line, runs Program.Run, and finally terminates running processes that have the installer
 * exe's name, passing the same exit code. For a fresh install but not for an upgrade, Run checks
 * the Outlook version, administrator elevation, RAM and disk space. It then removes any
 * previous-generation product and any older install of the current product, asks
 * StopInstallIfProductInstalled whether to stop, and otherwise runs msiexec /i on the MSI beside
 * this executable with the remaining command line. The meetsCriteriasToInstallNotUpgrade flag
 * carries a failure forward so later steps are skipped, and result becomes the exit code.
 */
using Common.Console;
using Common.Dialog;
using Common.Msi;
using Common.Outlook;
using Common.Process;
using Common.Security;
using Common.User;
using CAWithoutDependencies;
using InstallerHandler.Properties;
using InstallerHandler.OP;
using Logging;
using Logging.Api;
using Logging.Shared;
using System;
using System.IO;
using Common.String;
using Logging.OP;
using Common.WindowsRegistry;
using ProductPaths = BrandingNS.ProductPaths;
using BrandingNS;
using Shared;
using Pinvoke.Kernel32Dll;
using NativeTypes = Pinvoke.User32Dll.NativeTypes;

namespace InstallerHandler
{
    internal class Program
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Set from the command line at the start of Run and passed to both uninstallers. When
        /// true, GUI message boxes are used instead of console output.
        /// </summary>
        private bool shouldHideConsole = false;


        [STAThread]
        public static int Main()
        {
            // Starts at 1 so that an exception before Run returns still gives a failure exit code.
            int exitCode = 1;
            try
            {
                string commandLineForLogging = string.Empty;

                // The inner try logs exceptions from setup and Run. The kill step after it still
                // runs with whatever exitCode had been reached.
                try
                {
                    Logger.Debug($">>");


                    var commandLineOfProgram = new CommandLineOfProgram(Environment.CommandLine);
                    if (commandLineOfProgram.GetShouldHideConsole())
                    {
                        ConsoleWindowHider cwHider = new ConsoleWindowHider();
                        cwHider.HideConsoleWindow();
                    }



                    commandLineForLogging = commandLineOfProgram.GetCommandLineForLogging();
                    Logger.Information($"'{commandLineForLogging}'");


                    Program program = new Program();
                    exitCode = program.Run();
                }
                catch (Exception exc)
                {
                    Console.WriteLine(exc);
                    Logger.Error("Unhandled exception.", exc);
                }

                Logger.Information($"<< '{commandLineForLogging}' result {exitCode}");

                Workaround_KillParentInstallerExe handler = new Workaround_KillParentInstallerExe();
                // Terminates every process with the installer executable's name, passing this exit
                // code, so those processes end with the same status as this program.
                handler.KillParentInstallerExe(exitCode);
            }
            catch (Exception)
            {
                // Whatever exception be ignored because we arrive here after acting upon the exception.
            }

            // Exceptions from logging or the kill step are swallowed by the outer catch, so Main
            // always returns exitCode.
            return exitCode;
        }


        /// <summary>
        /// Returns 0 when nothing failed, 1 when a check failed or the previous-generation question
        /// was refused, and otherwise the msiexec exit code. A stop from
        /// StopInstallIfProductInstalled, or a refusal of the current-product uninstall, leaves the
        /// result at 0.
        /// </summary>
        public int Run()
        {
            int result = 0;

            var sm = new SecurityMitigation_DoNotLoadDllFromPwd();
            sm.Enable();

            var commandLineOfProgram = new CommandLineOfProgram(Environment.CommandLine);
            this.shouldHideConsole = commandLineOfProgram.GetShouldHideConsole();


            bool meetsCriteriasToInstallNotUpgrade = true;


            // Upgrades skip all of these fresh-install checks, so an upgrade continues even
            // without elevation or enough RAM.
            if (!commandLineOfProgram.Is_ProductUpgrade())
            {
                // Outlook version 15 is Outlook 2013.

                string outlookVersionMajor = new OutlookDetection().GetOutlookVersion_Major();
                // An unparsable or missing Outlook version skips this check. An old version only
                // shows the message; unlike the checks below, it does not stop the install.
                if (int.TryParse(outlookVersionMajor, out int outlookMajorVersion)
                    && outlookMajorVersion < 15)
                {
                    string text = string.Format(Resources.ID_Error_OldVersionOfOutlook, Branding.ProductName_Normal, outlookMajorVersion);
                    ShowMessageBox_OrWriteToConsole(commandLineOfProgram, text);
                }

                bool isElevatedAdministrator = new ElevatedAdministratorDetection().IsElevatedAdministrator();
                if (!isElevatedAdministrator)
                {
                    string text = string.Format(Resources.ID_InstallationFailed_NotElevatedAsAdmin, Branding.ProductName_Normal);
                    ShowMessageBox_OrWriteToConsole(commandLineOfProgram, text);

                    meetsCriteriasToInstallNotUpgrade = false;

                    result = 1;
                }

                // The system requirement check runs only after elevation passed, so at most one of
                // these two failure messages is shown.
                if (meetsCriteriasToInstallNotUpgrade)
                {
                    // If the requirements are not met, this installation will never work on the system, so we must
                    // unequivocally abort this with an error message.
                    var bemOfSSR = new SomeSystemRequirements().AreRequirementsMet();
                    // bemOfSSR.Bool is true only when both the RAM and disk checks passed.
                    // Otherwise ErrorMessage holds the text of the failing check.
                    if (!bemOfSSR.Bool)
                    {
                        ShowMessageBox_OrWriteToConsole(commandLineOfProgram, bemOfSSR.ErrorMessage);

                        meetsCriteriasToInstallNotUpgrade = false;

                        result = 1;
                    }
                }
            }


            if (meetsCriteriasToInstallNotUpgrade)
            {
                // Runs for upgrades too. A refusal sets the exit code to 1 and skips installation.
                new ProductOfPreviousGenerationUninstaller().Uninstall_ProductOfPreviousGeneration(
                    shouldHideConsole,
                    out bool theUserDoesNotWantUpgrade);
                if (theUserDoesNotWantUpgrade)
                {
                    meetsCriteriasToInstallNotUpgrade = false;

                    result = 1;
                }
            }


            if (meetsCriteriasToInstallNotUpgrade)
            {
                RemainingCommandLineForMsi_Computer computer = new RemainingCommandLineForMsi_Computer();
                // Built from this process's arguments plus the optional .cfg file beside the
                // running installer exe, before either uninstall below.
                string remainingCommandLine = computer.Get();

                // The product version as text. The detector later parses it with System.Version,
                // and it is also passed to the stop check.
                string currentProductVersion = new VersionOfProduct().GetVersionOfProduct().ToString();
                string englishProductName = Branding.ProductName_Normal;

                AlreadyInstalledProduct_DetectAndUninstall aipdau =
                    new AlreadyInstalledProduct_DetectAndUninstall(currentProductVersion);
                aipdau.Uninstall_ProductLessThanCurrentVersion(
                    shouldHideConsole,
                    out bool theUserDoesNotWantUpgrade);
                // A refusal here skips installation and leaves result at 0.
                if (theUserDoesNotWantUpgrade)
                {
                    Logger.Information("Not doing anything because the user does not want to upgrade.");
                }
                else
                {
                    var sistp = new StopInstallIfProductInstalled(
                        englishProductName,
                        currentProductVersion);
                    var sisBem = sistp.Do_ShouldInstallerStop();
                    // Bool true means the installer must stop. The message is shown, but result
                    // stays 0.
                    if (sisBem.Bool)
                    {
                        Logger.Error(sisBem.ErrorMessage);

                        const string windowTitle = Branding.ProductName_Normal;

                        if (shouldHideConsole)
                        {
                            var topmostMessageBox = new TopmostMessageBox();
                            topmostMessageBox.Show_Logged(IntPtr.Zero, sisBem.ErrorMessage, windowTitle, NativeTypes.MessageBoxType.OK);
                        }
                        else
                        {
                            ConsoleQuoteMessageBoxQuote cmbq = new ConsoleQuoteMessageBoxQuote();
                            cmbq.ShowError_DoNotWait(sisBem.ErrorMessage);
                        }
                    }
                    else
                    {
                        // Create the path of msi.
                        string pathOfMsi = Path.Combine(
                            Path.GetDirectoryName(new ExecutableOfThisProcess().GetFullPathOfExecutableOfThisProcess()),
                            "PhishAlertButtonSetup.msi");


                        // Install the product.
                        string cmdLine = $@"cmd.exe /c msiexec.exe /i ""{pathOfMsi}"" " + remainingCommandLine;
                        // Builds the text to log from the msiexec command and the extracted
                        // license key or token. This logged form is what the process starter and
                        // the failure message below use.
                        var obfuscator = new StringForLoggingComputer();
                        string cmdLineForLogging = obfuscator.GetStringForLogging(cmdLine, commandLineOfProgram.Get_LicenseKeyOrToken());

                        // Unlike the uninstall, 1605 is not added here; only the shared list
                        // widens what counts as success.
                        var additionalSuccessExitStatuses = new MsiExitStatusLists().GetAdditionalSuccessExitStatuses();

                        var clpStarter = new CommandLineProcessStarter();
                        ResultOfWaitForProcess row = clpStarter.RunCommandLineStartingWithCmdexe(
                            cmdLine,
                            new CommandLineProcessStarterOptions { AdditionalSuccessExitStatuses = additionalSuccessExitStatuses, CommandLineStartingWithCmdexe_ForLogging = cmdLineForLogging });

                        // The msiexec exit status, passed back through cmd /c, becomes the
                        // program's exit code, so a reboot-required 3010 is returned unchanged.
                        result = row.ExitStatus;


                        // The outcome is written to standard error only when the console is shown.
                        if (!shouldHideConsole)
                        {
                            if (result == 3010) // ERROR_SUCCESS_REBOOT_REQUIRED
                            {
                                string message = "You must restart your system for the configuration changes made to QuadaVia Phish Alert Button to take effect.";

                                ConsoleQuoteMessageBoxQuote cmbq = new ConsoleQuoteMessageBoxQuote();
                                cmbq.ShowWarning_DoNotWait(message);
                            }
                            else if (row.ExitStatus != 0)
                            {
                                string message = $"The process '{cmdLineForLogging}' failed and returned exit status {result}.";

                                ConsoleQuoteMessageBoxQuote cmbq = new ConsoleQuoteMessageBoxQuote();
                                cmbq.ShowError_DoNotWait(message);
                            }
                        }
                    }
                }
            }


            // WORKAROUND

            new DotnetinstallerDebugLogs_Cleaner_CopierToWindirTemp().CopyToWindirTemp();
            // Copies the log first and deletes it second. Reversing the two calls would leave
            // nothing to copy.
            new DotnetinstallerDebugLogs_Cleaner_CopierToWindirTemp().DeleteFile();


            Logger.Information($"<< {result}");

            return result;
        }


        /// <summary>
        /// IsSilent is true when the console is shown. Such runs write the text to standard output
        /// and the log; the others get a topmost OK box.
        /// </summary>
        private void ShowMessageBox_OrWriteToConsole(CommandLineOfProgram commandLineOfProgram, string messageBoxText)
        {
            if (commandLineOfProgram.IsSilent())
            {
                Console.WriteLine(messageBoxText);

                Logger.Information(messageBoxText);
            }
            else
            {
                TopmostMessageBox tmbShow = new TopmostMessageBox();
                tmbShow.Show_Logged(
                    IntPtr.Zero,
                    messageBoxText,
                    Branding.ProductName_Normal,
                    NativeTypes.MessageBoxType.OK);
            }
        }
    }
}
