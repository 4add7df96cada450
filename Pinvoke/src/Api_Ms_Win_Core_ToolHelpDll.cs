using System;
using System.Runtime.InteropServices;

namespace Pinvoke
{
    /// <summary>
    /// A snapshot is closed with kernel32's CloseHandle.
    /// </summary>
    public static class Api_Ms_Win_Core_ToolHelpDll
    {
        public static class NativeMethods
        {
            /// <summary>
            /// An API set name that Windows maps to the module holding these functions.
            /// </summary>
            [DllImport("api-ms-win-core-toolhelp-l1-1-0.dll", SetLastError = true)]
            public static extern IntPtr CreateToolhelp32Snapshot(NativeTypes.SnapshotFlags dwFlags, uint th32ProcessID);

            /// <summary>
            /// CharSet.Unicode binds the wide entry point, which fills szExeFile as UTF-16 to match
            /// the struct's CharSet.
            /// </summary>
            [DllImport("api-ms-win-core-toolhelp-l1-1-0.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool Process32First(IntPtr hSnapshot, ref NativeTypes.PROCESSENTRY32 lppe);

            /// <summary>
            /// Returns false when no entries remain, and also on failure; GetLastError tells the
            /// two apart.
            /// </summary>
            [DllImport("api-ms-win-core-toolhelp-l1-1-0.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool Process32Next(IntPtr hSnapshot, ref NativeTypes.PROCESSENTRY32 lppe);
        }

        public static class NativeTypes
        {
            [Flags]
            public enum SnapshotFlags : uint
            {
                /// <summary>
                /// Takes in all processes of the system; the process id argument is ignored for
                /// this flag.
                /// </summary>
                Process = 0x2,
            }

            /// <summary>
            /// dwSize must hold the size of this struct before Process32First is called.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct PROCESSENTRY32
            {
                public uint dwSize;
                public uint cntUsage;
                public uint th32ProcessID;
                /// <summary>
                /// Pointer-sized, so the layout and dwSize match on both 32- and 64-bit processes.
                /// </summary>
                public IntPtr th32DefaultHeapID;
                public uint th32ModuleID;
                public uint cntThreads;
                public uint th32ParentProcessID;
                public int pcPriClassBase;
                public uint dwFlags;

                /// <summary>
                /// The file name of the program, without its folder.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                public string szExeFile;
            }
        }
    }
}
