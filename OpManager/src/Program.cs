/*
 * Entry point of OpManager. It enables a DLL search-path mitigation and hooks assembly resolution.
 * It then either hosts Service1 under the Windows service control manager or, with the
 * --Interactive switch, starts the plugin threads directly and waits for a key press. Main logs
 * and swallows any exception from Run and always returns 0.
 */
using System;
using System.Reflection;
using Common.AssemblyBindingRedirect;
using Common.Process;
using Common.ProductExecutable;
using Common.Security;
using Logging.Api;

namespace OpManager
{
    // Use commandline switch "--Interactive" to make it possible to connect a debugger to OpManager.exe.
    // Sample commandline: "OpManager.exe --Interactive"
    class Program
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [STAThread]
        public static int Main()
        {
            Logger.Information(">> '" + Environment.CommandLine + "'");

            try
            {
                new Program().Run();
            }
            catch (Exception ex)
            {
                Logger.Error("Unhandled exception.", ex);
            }

            Logger.Information("<< '" + Environment.CommandLine + "'");

            return 0;
        }

        public void Run()
        {
            new SecurityMitigation_DoNotLoadDllFromPwd().Enable();

            // Handle the ResolveEventHandler to avoid manual binding-redirect.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyBindingRedirect.CurrentDomain_AssemblyResolve);

            var service1 = new Service1();
            var servicesToRun = new System.ServiceProcess.ServiceBase[] { service1 };

            // A plain substring test on the whole command line, so the switch matches anywhere,
            // even inside another argument.
            if (Environment.CommandLine.Contains("--Interactive"))
            {
                // Interactive mode calls StartPlugins without OnStart and never calls StopPlugins,
                // so the plugin threads are not cancelled before Run returns.
                service1.StartPlugins();
                Console.WriteLine("Press any key to continue...");
                Console.ReadKey();
            }
            else
            {
                // Blocks until Windows Service OnStop() leaves.
                System.ServiceProcess.ServiceBase.Run(servicesToRun);
            }
        }

    }
}
