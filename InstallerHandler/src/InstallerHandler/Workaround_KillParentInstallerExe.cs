/*
 * Terminates every running process whose name matches the installer executable's file name without
 * its extension. Each process ends with the given exit status through TerminateProcess, and each
 * Process object is disposed afterwards. Main calls this last, with its own exit code.
 */
using BrandingNS;
using Common.Process;
using Logging.Api;
using Pinvoke.Kernel32Dll;
using System.Diagnostics;
using System.IO;

namespace InstallerHandler
{
    class Workaround_KillParentInstallerExe
    {
        internal void KillParentInstallerExe(int exitStatus)
        {
            string exename = Path.GetFileNameWithoutExtension(Branding.InstallerExeShortFileName); // PhishAlertButtonSetup
            Process[] processes = Process.GetProcessesByName(exename);
            foreach (Process other in processes)
            {
                NativeMethods.TerminateProcess(other.Handle,exitStatus);
                other.Dispose();
            }
        }
    }
}
