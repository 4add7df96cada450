/*
 * Handles the --StopOpmanagerexe command-line action by stopping the Windows service named
 * "poeopmanager", with debug lines marking entry and exit.
 */
using System.Reflection;
using Logging.Api;

namespace InstallerHelper
{
    internal class ActionForCommandLineParameter
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void ActionForCommandLineParameter_StopOpmanagerexe()
        {
            Logger.Debug(">>");
            new Common.WindowsService.WindowsServiceNonInstallController("poeopmanager").StopWindowsService();
            Logger.Debug("<<");
        }
    }
}
