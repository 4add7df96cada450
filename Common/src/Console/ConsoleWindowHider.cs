/*
 * Hides or shows the console window attached to the current process through Win32 ShowWindow
 * calls, fetching the handle from GetConsoleWindow on each call instead of caching it.
 */
using System.Reflection;
using Logging.Api;
using Pinvoke.User32Dll.NativeTypes;

namespace Common.Console
{
    public class ConsoleWindowHider
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void HideConsoleWindow()
        {
            var consoleHandle = Pinvoke.Kernel32Dll.NativeMethods.GetConsoleWindow();

            Pinvoke.User32Dll.NativeMethods.ShowWindow(consoleHandle, (int)ShowWindows.SW_MINIMIZE);
            Pinvoke.User32Dll.NativeMethods.ShowWindow(consoleHandle, (int)ShowWindows.SW_HIDE);

            Logger.Debug($"<< '0x{consoleHandle.ToInt32():X8}'");
        }

        public void ShowConsoleWindow()
        {
            var handle = Pinvoke.Kernel32Dll.NativeMethods.GetConsoleWindow();
            // SW_SHOW displays the window at its current size and position, so after
            // HideConsoleWindow it comes back minimized.
            Pinvoke.User32Dll.NativeMethods.ShowWindow(handle, (int)ShowWindows.SW_SHOW);
        }
    }
}
