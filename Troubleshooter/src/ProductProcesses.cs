/*
 * Stops and restarts the product's processes. Stop first runs the installer-GUI process stopper,
 * then stops the "poeopmanager" Windows service and waits one second. It then kills, through
 * taskkill, each process running from the install directory, except this process, its parent and
 * its grandparent. Start only starts the service again; processes that were killed are not
 * relaunched here.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using Common.Process;
using Common.WindowsService;
using Logging.Api;
using Pinvoke;
using Troubleshooter.Operational;
using BrandingNS;

namespace Troubleshooter.Product
{
    internal class ProductProcesses
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Stop()
        {
            Logger.Debug(">>");

            new MsiexecFullGuiOfCurrentProduct_IfOnLastWizardPage_ProcessStopper().StopProcess();

            new WindowsServiceNonInstallController("poeopmanager").StopWindowsService();

            Thread.Sleep(1 * 1000);

            StopAllProcessesFromInstallDir_ExceptSelfAndParent();

            Logger.Debug("<<");
        }

        void StopAllProcessesFromInstallDir_ExceptSelfAndParent()
        {
            // The list is taken after the service stop and the one-second wait, so only processes
            // still running at that point are killed.
            uint[] pids = new ProcessesFromDirectory().GetPidListOfProcessesFromDirectory(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.INSTALLDIR)).ToArray();

            int idOfCurrentProcess = System.Diagnostics.Process.GetCurrentProcess().Id;

            // The parent and grandparent are excluded, along with this process, so the chain that
            // launched the troubleshooter survives even if it runs from the install directory.
            uint pidOfParent = new NtdllDll().GetParentPid(System.Diagnostics.Process.GetCurrentProcess().Handle);
            uint pidOfGrandParent = new NtdllDll().GetParentPid(pidOfParent);

            foreach (var pid in pids)
            {
                // PIDs are uint while Process.Id is int, hence the cast for this one comparison.
                if ((int)pid == idOfCurrentProcess)
                {
                    Logger.Debug(string.Format("Not stopping current process (PID {0}).", pid));
                    continue;
                }
                if (pid == pidOfParent)
                {
                    Logger.Debug(string.Format("Not stopping parent (PID {0}) of current process.", pid));
                    continue;
                }
                if (pid == pidOfGrandParent)
                {
                    Logger.Debug(string.Format("Not stopping grand parent (PID {0}) of current process.", pid));
                    continue;
                }

                new ProcessKiller().KillProcess_UsingTaskkillexe(pid);
            }
        }

        public void Start()
        {
            new WindowsServiceNonInstallController("poeopmanager").StartWindowsService();

            Logger.Debug("<<");
        }
    }
}
