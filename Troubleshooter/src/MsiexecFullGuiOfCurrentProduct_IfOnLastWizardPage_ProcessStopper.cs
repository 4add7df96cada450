using System.Reflection;
using Common.Msi;
using Common.Process;
using Logging.Api;
using Pinvoke.User32Dll;

namespace Troubleshooter.Product
{
    /// <summary>
    /// Ends the process of this product's setup wizard when it shows its last page, which would
    /// otherwise hold the product's files while the other processes are stopped.
    /// </summary>
    internal class MsiexecFullGuiOfCurrentProduct_IfOnLastWizardPage_ProcessStopper
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void StopProcess()
        {
            Logger.Debug(">>");

            var hwnd = new MsiexecMainWindowFinder().GetHwnd_MsiWizard_Page();
            if (hwnd != System.IntPtr.Zero)
            {
                NativeMethods.GetWindowThreadProcessId(hwnd, out uint pid);
                if (pid != 0)
                {
                    new ProcessKiller().KillProcess_UsingTaskkillexe(pid);
                }
            }

            Logger.Debug($"<< window {hwnd}");
        }
    }
}
