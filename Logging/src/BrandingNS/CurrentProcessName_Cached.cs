/*
 * Looks up the current process name once, disposes the Process object right after reading the
 * name, and returns the stored name on every later call.
 */
using System.Diagnostics;

namespace BrandingNS
{
    internal class CurrentProcessName_Cached
    {
        private static string currentProcessName;

        internal static string Get()
        {
            if (currentProcessName == null)
            {
                using (var thisProcess = Process.GetCurrentProcess())
                {
                    currentProcessName = thisProcess.ProcessName;
                }
            }

            return currentProcessName;
        }
    }
}
