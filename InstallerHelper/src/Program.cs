/*
 * Entry point of the installer helper. It hides the console unless --AllowConsoleWindow is given,
 * logs the command line in its logging form, and runs one action picked by the first matching
 * flag. The order is install, stop product processes, uninstall, stop service. Main returns 1 if
 * anything throws; otherwise it returns Run's result, which is 0 except for a failed install.
 */
using System;
using System.Reflection;
using Common.AssemblyBindingRedirect;
using Common.Console;
using Common.Security;
using InstallerHelper.OP;
using Logging.Api;

namespace InstallerHelper
{
    internal class Program
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [STAThread]
        public static int Main()
        {
            // Starts at 1, so an exception before Run returns leaves a failure exit code.
            int result = 1;

            try
            {
                string commandLine = string.Empty;

                try
                {
                    Logger.Debug(">>");

                    // Checked on the raw command line. The window stays hidden for the rest of the
                    // run unless a silent install error shows it again.
                    if (!Environment.CommandLine.Contains("--AllowConsoleWindow"))
                    {
                        new ConsoleWindowHider().HideConsoleWindow();
                    }

                    CommandLineOfProgram commandLineOfProgram = new CommandLineOfProgram(Environment.CommandLine);
                    // Logs the command line in its logging form, built with the license key taken
                    // from that same command line.
                    commandLine = commandLineOfProgram.GetCommandLineForLogging();
                    Logger.Information("'" + commandLine + "'");
                    result = new Program().Run();
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                    Logger.Error("Unhandled exception.", exception);
                }

                Logger.Information($"<< '{commandLine}' result {result}");
            }
            catch (Exception)
            {
                // In case the logger fails.
            }

            return result;
        }

        private int Run()
        {
            int result = 0;
            // The security mitigation and the assembly-resolve handler are set up before any
            // action loads product assemblies.
            new SecurityMitigation_DoNotLoadDllFromPwd().Enable();
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyBindingRedirect.CurrentDomain_AssemblyResolve;
            CommandLineOfProgram commandLineOfProgram = new CommandLineOfProgram(Environment.CommandLine);

            // Only the first match runs when several flags are present; e.g. a command line with
            // both --Install and --Uninstall only installs.
            if (commandLineOfProgram.Is_Install())
            {
                result = new ProductInstallOP().ActionForCommandLineInstall() ? 0 : 1;
                // The logs are copied after the install, whatever its outcome.
                new DebugLogsDirectoryToTemporaryDir_Backup().BackupDebugLogsDirectoryToTemporaryDir();
            }
            else if (Environment.CommandLine.Contains("--StopProductProcesses"))
            {
                result = new ProductUninstallOP().ActionForCommandLineStopProductProcesses();
            }
            else if (commandLineOfProgram.Is_Uninstall())
            {
                // The logs are copied before the uninstall, because the uninstall deletes the data
                // directory.
                new DebugLogsDirectoryToTemporaryDir_Backup().BackupDebugLogsDirectoryToTemporaryDir();
                new ProductUninstallOP().ActionForCommandLineUninstall();
            }
            else if (commandLineOfProgram.Is_StopOpmanagerexe())
            {
                new ActionForCommandLineParameter().ActionForCommandLineParameter_StopOpmanagerexe();
            }

            Logger.Information($"<< {result}");
            return result;
        }
    }
}
