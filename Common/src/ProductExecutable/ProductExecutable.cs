/*
 * Asks the product's processes to close, or runs the product executable's Troubleshooter verb. One
 * class sends a close request to the main window of every running process with a given executable
 * name. The other builds "cmd.exe /c" lines around the product executable path and runs them
 * through CommandLineProcessStarter to switch verbose logging or stop processes.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using Logging.Api;
using System.IO;
using BrandingNS;
using Common.Process;

namespace Common.ProductExecutable
{
    public class WindowsGuiApp_GentleCloser
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public void TryCloseApp(string process_FileName)
        {
            try
            {
                // GetProcessesByName takes a name without extension, so e.g. "App.exe" is searched
                // for as "App".
                System.Diagnostics.Process[] process_list = System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(process_FileName));
                foreach (var process in process_list)
                {
                    Logger.Information($"Closing process {process.Id}.");
                    // Only asks the main window to close; the process is neither waited on nor
                    // killed, and the result is false when there is no main window.
                    bool closeMainWindow_result = process.CloseMainWindow();
                    process.Close();
                    Logger.Information($"Done closing process. Result of close {closeMainWindow_result}.");
                }
            }
            catch (Exception exception)
            {
                // A failure ends the loop, leaving later matches untouched; the error is logged,
                // not thrown.
                Logger.Error(exception);
            }
        }
    }

    public class TroubleshooterCaller
    {
        public void DisableVerboseLog_IfTimeIntervalHasPassed()
        {
            string troubleshooter_start = $"cmd.exe /c \"{new ProductPaths().GetFilePath(ProductPathSymbolicName.INSTALLDIR_poecDOTexe)}\" Troubleshooter --DisableVerboseLog --IfTimeIntervalHasPassed";
            // Started without waiting, unlike the two methods below, which block until the
            // troubleshooter exits.
            new CommandLineProcessStarter().StartCommandLineStartingWithCmdexe(troubleshooter_start);
        }

        public void EnableVerboseLog(bool doNotRestart = false)
        {
            // Appends " --DoNotRestart" only when requested.
            string doNotRestart_commandLine = doNotRestart ? $" --DoNotRestart" : string.Empty;
            string troubleshooter_start = $"cmd.exe /c \"{new ProductPaths().GetFilePath(ProductPathSymbolicName.INSTALLDIR_poecDOTexe)}\" Troubleshooter --EnableVerboseLog{doNotRestart_commandLine}";
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(troubleshooter_start);
        }

        public void StopProcesses()
        {
            string troubleshooter_start = $"cmd.exe /c \"{new ProductPaths().GetFilePath(ProductPathSymbolicName.INSTALLDIR_poecDOTexe)}\" Troubleshooter --StopProcesses";
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(troubleshooter_start);
        }
    }
}
