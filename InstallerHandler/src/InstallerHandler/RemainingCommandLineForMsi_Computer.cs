/*
 * Builds the arguments that follow msiexec /i. It takes this process's command line after the
 * first ".exe", appends the trimmed contents of a .cfg file beside the running installer exe, and
 * adds /qn when the workaround class calls for quiet mode. The .cfg path comes from looking up a
 * single running process with the installer's file name. When none or several are running, the
 * path stays empty, File.Exists returns false, and no file is read.
 */
using Common.Process;
using Logging.OP;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace InstallerHandler
{
    using System.Reflection;
    using BrandingNS;
    using Common.String;
    using Logging.Api;
    using System.Linq;

    class RemainingCommandLineForMsi_Computer
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);


        // WORKAROUND PAB-1271
        // In productversion less then 1.10.18.
        // We create the command line for msiexec.
        public string Get()
        {
            // Example: "C:\dir\setup.exe" LICENSEKEY="x" becomes LICENSEKEY="x". The line is cut
            // after the first .exe (matched case-insensitively), then the closing quote and
            // leading spaces are trimmed.
            string commandLine = Environment.CommandLine;

            int fileExtensionIndex = commandLine.IndexOf(".exe", StringComparison.InvariantCultureIgnoreCase);
            commandLine = commandLine.Substring(fileExtensionIndex + ".exe".Length).TrimStart('"').TrimStart();

            string pathOfCfg = GetPathOfCfgFile();
            if (File.Exists(pathOfCfg))
            {
                // The file is read as UTF-8 and appended after a space, so its settings follow
                // those given on the command line.
                commandLine = commandLine + " " + File.ReadAllText(pathOfCfg, new UTF8Encoding(false)).Trim();
            }

            // Runs last so that a /qn in the .cfg text is already present and is not added a
            // second time.
            commandLine = new WorkaroundForUpdaterForProductVersionLessThan_1_10_18().AddQnParameterIfNeeded(commandLine);

            return commandLine;
        }


        private string GetPathOfCfgFile()
        {
            string pathOfCfg = string.Empty;


            //-----------------------
            // WORKAROUND PAB-1271

            Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Branding.InstallerExeShortFileName)); // PhishAlertButtonSetup

            // Zero matches and several matches both leave pathOfCfg empty. Only a single match
            // gives a directory to use.
            if (processes.Length != 1)
            {
                Logger.Error($"The process '{Branding.InstallerExeShortFileName}' is not running.");
            }
            else
            {
                // Replace the extension .exe with .cfg. This call does not check if the original file name has the
                // expected file extension.
                string cfgFileName = Path.ChangeExtension(Branding.InstallerExeShortFileName, ".cfg");

                // MainModule.FileName is the full path of that process's executable, so the .cfg
                // is looked for in the same directory.
                pathOfCfg = Path.Combine(
                    Path.GetDirectoryName(processes[0].MainModule.FileName),
                    cfgFileName);
            }

            // Every Process returned by GetProcessesByName is disposed, on both paths.
            foreach (Process process in processes)
            {
                process.Dispose();
            }


            Logger.Information($"<< '{pathOfCfg}'");


            return pathOfCfg;
        }
    }


    /// <summary>
    /// Decides whether msiexec must run quietly. Any one of these forces it: /qn anywhere in the
    /// command line, the upgrade flag, or a non-empty license key. GetShouldHideConsole uses the
    /// negation of the same decision.
    /// </summary>
    class WorkaroundForUpdaterForProductVersionLessThan_1_10_18
    {
        public bool ShouldMsiexecCommandLine_HaveQnParameter()
        {
            bool yes = false;

            var commandLineOfProgram = new CommandLineOfProgram(Environment.CommandLine);
            if (commandLineOfProgram.Contains("/qn")
                || commandLineOfProgram.Is_ProductUpgrade()
                || !string.IsNullOrEmpty(commandLineOfProgram.Get_LicenseKeyOrToken())
            )
            {
                yes = true;
            }

            return yes;
        }


        public string AddQnParameterIfNeeded(string remainingCommandLine)
        {
            string result = remainingCommandLine;


            if (ShouldMsiexecCommandLine_HaveQnParameter())
            {
                // Checks the remaining text itself, because the program's own /qn may not be in
                // it. For example, a command line with only LICENSEKEY gets " /qn" appended once.
                bool commandLineContains_qn = remainingCommandLine.Contains("/qn");
                if (!commandLineContains_qn)
                {
                    result = remainingCommandLine + " /qn";
                }
            }


            return result;
        }
    }
}
