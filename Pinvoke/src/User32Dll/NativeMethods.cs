using System;
using System.Runtime.InteropServices;

namespace Pinvoke.User32Dll
{
    /// <summary>
    /// Returning false ends the enumeration.
    /// </summary>
    public delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);

    public static class NativeMethods
    {
        /// <summary>
        /// nCmdShow takes the SW_ values. The result tells whether the window was visible before,
        /// not whether the call worked.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        /// <summary>
        /// The callback runs only during this call, and lParam is handed to every call of it.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, int lParam);

        /// <summary>
        /// Returns the thread id, zero for a window that no longer exists; the process id comes
        /// through the out parameter.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// The active window of the calling thread's queue; zero when it has none.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();
    }
}
