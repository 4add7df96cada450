using System;
using System.Runtime.InteropServices;

namespace Pinvoke
{
    public class NtdllDll
    {
        private const int ProcessBasicInformation = 0;

        private const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_BASIC_INFORMATION
        {
            public IntPtr ExitStatus;
            public IntPtr PebBaseAddress;
            public IntPtr AffinityMask;
            public IntPtr BasePriority;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref PROCESS_BASIC_INFORMATION processInformation, int processInformationLength, out int returnLength);

        /// <returns>0 when the handle can't be queried.</returns>
        public uint GetParentPid(IntPtr processHandle)
        {
            // The runtime's handle of this process need not be one the system call takes (Mono's
            // is its own), so this process is asked about by its pid.
            using (var currentProcess = System.Diagnostics.Process.GetCurrentProcess())
            {
                if (processHandle == currentProcess.Handle)
                {
                    return GetParentPid((uint)currentProcess.Id);
                }
            }

            var processBasicInformation = new PROCESS_BASIC_INFORMATION();
            var status = NtQueryInformationProcess(processHandle, ProcessBasicInformation, ref processBasicInformation, Marshal.SizeOf(processBasicInformation), out _);

            return status == 0 ? (uint)processBasicInformation.InheritedFromUniqueProcessId.ToInt64() : 0;
        }

        /// <returns>0 when the process can't be opened, such as one that has ended.</returns>
        public uint GetParentPid(uint pid)
        {
            var processHandle = Kernel32Dll.NativeMethods.OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, pid);
            if (processHandle == IntPtr.Zero)
            {
                return 0;
            }

            try
            {
                return GetParentPid(processHandle);
            }
            finally
            {
                Kernel32Dll.NativeMethods.CloseHandle(processHandle);
            }
        }
    }
}
