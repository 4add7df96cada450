/*
 * Lists the PIDs of running processes whose executable path begins with a given directory path,
 * compared case-insensitively. GetPidListOfAllProcesses takes a Toolhelp snapshot of processes and
 * walks it with Process32First and Process32Next. GetPidListOfProcessesFromDirectory then asks
 * GetPathOfExecutable for each PID's full image path and keeps the PIDs that match. A process that
 * cannot be opened or queried gets an empty path and is left out unless directoryPath is empty.
 */
using System;
using System.Collections.Generic;

using Pinvoke;

using Logging.Api;

namespace Common.Process
{
    /// <summary>
    /// A process is considered to be "from" a directory if (and only if) the path of its EXE-file
    /// starts with the directory-path.
    /// </summary>
    public class ProcessesFromDirectory
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Limited query right that OpenProcess is asked for here, enough for
        /// QueryFullProcessImageName.
        /// </summary>
        private const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;

        public System.Collections.Generic.List<uint> GetPidListOfProcessesFromDirectory(string directoryPath)
        {
            System.Collections.Generic.List<uint> pidList = new System.Collections.Generic.List<uint>();

            foreach (uint pid in GetPidListOfAllProcesses())
            {
                string pathOfExecutable = GetPathOfExecutable(pid);

                // A plain prefix test: with directoryPath C:\App, C:\AppData\x.exe matches too,
                // and an empty directoryPath matches every PID.
                if (pathOfExecutable.StartsWith(directoryPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    pidList.Add(pid);
                    Logger.Debug($"Process '{pathOfExecutable}' PID '{pid}'.");
                }
            }
            Logger.Debug($"<< result {pidList.Count} processes");

            return pidList;
        }

        public string GetPathOfExecutable(uint pid)
        {
            // Stays empty when OpenProcess or QueryFullProcessImageName fails.
            string pathOfExecutable = string.Empty;

            IntPtr hProcess = Pinvoke.Kernel32Dll.NativeMethods.OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, pid);
            if (hProcess != IntPtr.Zero)
            {
                Pinvoke.Kernel32Dll.Kernel32Dll kernel32Dll = new Pinvoke.Kernel32Dll.Kernel32Dll();
                if (kernel32Dll.QueryFullProcessImageName(hProcess, dwFlags: 0, out string exePath))
                {
                    pathOfExecutable = exePath;
                }
                // The handle is closed whether or not the query succeeded.
                Pinvoke.Kernel32Dll.NativeMethods.CloseHandle(hProcess);
            }

            return pathOfExecutable;
        }

        public List<uint> GetPidListOfAllProcesses()
        {
            List<uint> pidList = new List<uint>();

            // Starts as the invalid value so the finally block has a defined handle even if
            // CreateToolhelp32Snapshot throws.
            IntPtr snapshot = Pinvoke.Kernel32Dll.NativeTypes.INVALID_HANDLE_VALUE;
            try
            {
                snapshot = Api_Ms_Win_Core_ToolHelpDll.NativeMethods.CreateToolhelp32Snapshot(Api_Ms_Win_Core_ToolHelpDll.NativeTypes.SnapshotFlags.Process, 0);
                if (snapshot == Pinvoke.Kernel32Dll.NativeTypes.INVALID_HANDLE_VALUE)
                {
                    Logger.Error($"CreateToolhelp32Snapshot (of processes) failed. GetLastError returned {System.Runtime.InteropServices.Marshal.GetLastWin32Error()}.");
                }
                else
                {
                    Api_Ms_Win_Core_ToolHelpDll.NativeTypes.PROCESSENTRY32 processEntry;
                    processEntry = new Api_Ms_Win_Core_ToolHelpDll.NativeTypes.PROCESSENTRY32();
                    // dwSize must hold the structure size before Process32First is called; without
                    // it the walk does not start.
                    processEntry.dwSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Api_Ms_Win_Core_ToolHelpDll.NativeTypes.PROCESSENTRY32));

                    if (!Api_Ms_Win_Core_ToolHelpDll.NativeMethods.Process32First(snapshot, ref processEntry))
                    {
                        Logger.Error($"Process32First failed. GetLastError returned {System.Runtime.InteropServices.Marshal.GetLastWin32Error()}.");
                    }
                    else
                    {
                        // Process32First already filled the first entry, so the do-while records
                        // it before Process32Next moves on; the loop ends when Process32Next
                        // returns false.
                        do
                        {
                            pidList.Add(processEntry.th32ProcessID);
                        }
                        while (Api_Ms_Win_Core_ToolHelpDll.NativeMethods.Process32Next(snapshot, ref processEntry));
                    }
                }
            }
            finally
            {
                Pinvoke.Kernel32Dll.NativeMethods.CloseHandle(snapshot);
            }

            return pidList;
        }
    }
}
