using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.AssemblyBindingRedirect;
using Common.Security;
using Logging.Api;
using Logging.Shared;
using Troubleshooter.Operational;
using Troubleshooter.Product;

namespace Troubleshooter
{
    /// <summary>
    /// "poec.exe Troubleshooter [switches]": switches verbose logging on or off, stops the
    /// product's processes or deletes its logs; without a switch it writes the support report into
    /// TroubleshooterReport beside this module.
    /// </summary>
    class Program
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The verbose log's text promises 72 hours.
        /// </summary>
        private const int DaysToKeepVerboseLogEnabled = 3;

        public static int Main()
        {
            Logger.Information(">> '" + Environment.CommandLine + "'");

            try
            {
                new SecurityMitigation_DoNotLoadDllFromPwd().Enable();
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyBindingRedirect.CurrentDomain_AssemblyResolve);

                new Program().Run(Environment.GetCommandLineArgs());
            }
            catch (Exception ex)
            {
                Logger.Error("Unhandled exception.", ex);
            }

            Logger.Information("<< '" + Environment.CommandLine + "'");
            return 0;
        }

        internal void Run(string[] args)
        {
            if (args.Contains("--EnableVerboseLog"))
            {
                new VerboseLogEnablerUI().Enable_WrittenToStdout(DaysToKeepVerboseLogEnabled, args.Contains("--DoNotRestart"));
            }
            else if (args.Contains("--DisableVerboseLog") && args.Contains("--IfTimeIntervalHasPassed"))
            {
                new VerboseLogEnabler().DisableIfTimeIntervalHasPassed();
            }
            else if (args.Contains("--DisableVerboseLog"))
            {
                new VerboseLogEnablerUI().Disable_WrittenToStdout();
            }
            else if (args.Contains("--StopProcesses"))
            {
                new ProductProcesses().Stop();
            }
            else if (args.Contains("--DeleteLogs"))
            {
                new LogDeleter().Delete();
            }
            else
            {
                WriteReport();
            }
        }

        private void WriteReport()
        {
            var reportDirectoryPath = Path.Combine(new DirectoryOfThisModule().GetDirectoryOfThisModule(), ModulePaths.DirectoryName_TroubleshooterReport);

            new ProductDirectories_Lister().Run();
            new WindowsEventLogCollector(reportDirectoryPath).Collect();
            WriteMsinfo32Report(Path.Combine(reportDirectoryPath, ModulePaths.DirectoryName_Info, "msinfo32.txt"));
        }

        /// <summary>
        /// msinfo32 shows a window while it writes its report; it is hidden so the user isn't
        /// asked anything. Like the other parts of the report, a failure is only logged.
        /// </summary>
        private void WriteMsinfo32Report(string reportFilePath)
        {
            Logger.Debug($">> '{reportFilePath}'");
            try
            {
                using (var msinfo32 = Process.Start(new ProcessStartInfo("msinfo32.exe", "/report \"" + reportFilePath + "\"") { UseShellExecute = false }))
                {
                    var msinfo32WindowHider = new Msinfo32WindowHider_ThreadManager(msinfo32.Id);
                    msinfo32WindowHider.Start();
                    msinfo32.WaitForExit();
                    msinfo32WindowHider.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("[AcknowledgedException] msinfo32 could not write its report.", ex);
            }
            Logger.Debug("<<");
        }
    }
}
