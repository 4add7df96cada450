/*
 * Runs the uninstall under a five-minute watchdog that ends the process if the steps don't finish
 * in time. The steps are: unregister the add-in, back up the license and proxy files, stop the
 * Windows service, report the uninstall to the API, then delete the data directory. The backup has
 * to come before that final delete, because the install side reads it back. A separate action
 * stops product processes through a troubleshooter helper.
 */
using System.Reflection;
using BrandingNS;
using Common.FileSystem;
using Common.ProductExecutable;
using Common.WindowsService;
using Configuration.Structs;
using SelraNor.NonAutoupdate;
using Logging.Api;
using PhishAlert;

namespace InstallerHelper.OP
{
    internal class ProductUninstallOP
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void ActionForCommandLineUninstall()
        {
            Logger.Debug(">>");

            // 5 * 60 * 1000 = 300000 ms; if Stop is not reached by then, the watchdog exits the
            // process with code -1.
            using (Watchdog_SelfKiller watchdogSelfKiller = new Watchdog_SelfKiller(5 * 60 * 1000))
            {
                watchdogSelfKiller.Start();
                new Adxregistratorexe().Uninstall();
                new DataDirAndState().BeforeUninstall_BackupState();
                this.StopProcesses();
                this.DoTheRest();
                new BestEffortFileManagement().TryDeleteDirectoryRecursive(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR), 10);
                watchdogSelfKiller.Stop();
            }

            Logger.Debug("<<");
        }

        private void DoTheRest()
        {
            PhishAlertSettingCache.Instance.LoadFromStore();
            ApiAccess apiAccess = new ApiAccess();
            WebResult webResult = apiAccess.ApiCall(ApiAccess.ApiType.AddinUninstalled);
            // A failed web call is only logged, and the uninstall still goes on to delete the data
            // directory.
            if (webResult.IsError)
            {
                Logger.Information("WARNING WARNING WARNING: Uninstall Add-in web call - " + webResult.Message + " : " + webResult.Description + "'.");
            }
        }

        public void StopProcesses()
        {
            Logger.Debug(">>");
            new WindowsServiceNonInstallController("poeopmanager").StopWindowsService();
            Logger.Debug("<<");
        }

        public int ActionForCommandLineStopProductProcesses()
        {
            Logger.Debug(">>");
            // Always 0; what StopProcesses does has no effect on the exit code.
            int result = 0;
            new TroubleshooterCaller().StopProcesses();
            Logger.Debug("<<");
            return result;
        }
    }
}
