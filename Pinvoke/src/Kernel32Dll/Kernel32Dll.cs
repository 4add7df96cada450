using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Pinvoke.Kernel32Dll
{
    /// <summary>
    /// The kernel32 calls that need buffers, behind plain methods.
    /// </summary>
    public class Kernel32Dll
    {
        /// <summary>
        /// The longest path that QueryFullProcessImageName gives.
        /// </summary>
        private const int MaxPathLength = 32767;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "QueryFullProcessImageName")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool NativeQueryFullProcessImageName(IntPtr hProcess, uint dwFlags, StringBuilder lpExeName, ref uint lpdwSize);

        /// <param name="dwFlags">0 for a Win32 path.</param>
        /// <returns>False, with an empty path, when the process handle can't be queried.</returns>
        public bool QueryFullProcessImageName(IntPtr hProcess, uint dwFlags, out string exeName)
        {
            var buffer = new StringBuilder(MaxPathLength);
            var size = (uint)buffer.Capacity;

            var success = NativeQueryFullProcessImageName(hProcess, dwFlags, buffer, ref size);
            exeName = success ? buffer.ToString(0, (int)size) : string.Empty;

            return success;
        }
    }
}
