/*
 * Finds the one visible top-level window whose title is the fixed setup title and whose class is
 * MsiDialogCloseClass. GetHwnd_MsiWizard_Page clears a static field, then has EnumWindows call
 * EnumWindowsCallback for each top-level window, and returns whatever the callback left in that
 * field. Because the field is static and shared by all instances, calls must not overlap.
 */
using System;

using Pinvoke;

using Logging.Api;

namespace Common.Msi
{
    /// <summary>
    /// How to obtain the main window of msiexec.
    /// </summary>
    public class MsiexecMainWindowFinder
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Zero means either that no window has matched yet or that a second match was found.
        /// </summary>
        static IntPtr hwndReturnedByEnumWindowsCallback = IntPtr.Zero;

        private static bool EnumWindowsCallback(IntPtr handle, int lParam)
        {
            bool continueEnumeration = true;

            if (Pinvoke.User32Dll.NativeMethods.IsWindowVisible(handle))
            {
                string text = (new Pinvoke.User32Dll.User32Dll()).GetWindowText(handle);
                string className = (new Pinvoke.User32Dll.User32Dll()).GetClassName(handle);

                if (text == "QuadaVia Phish Alert Button Setup" && className == "MsiDialogCloseClass")
                {
                    if (hwndReturnedByEnumWindowsCallback == IntPtr.Zero)
                    {
                        hwndReturnedByEnumWindowsCallback = handle;
                    }
                    else
                    {
                        // A second match clears the result and stops the enumeration, so two
                        // matching windows give IntPtr.Zero instead of either handle.
                        Logger.Warning("More than one window matches the condition.");
                        hwndReturnedByEnumWindowsCallback = IntPtr.Zero;
                        continueEnumeration = false;
                    }
                }
            }

            return continueEnumeration;
        }

        public IntPtr GetHwnd_MsiWizard_Page()
        {
            IntPtr hwnd = IntPtr.Zero;

            // Reset first, since the field still holds the previous call's result.
            hwndReturnedByEnumWindowsCallback = IntPtr.Zero;
            Pinvoke.User32Dll.NativeMethods.EnumWindows(EnumWindowsCallback, lParam: 0);
            hwnd = hwndReturnedByEnumWindowsCallback;
            Logger.Debug($"<< result {hwnd}");

            return hwnd;
        }
    }
}
