using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Logging.Api;
using Logging.Backend;
using Microsoft.Win32.SafeHandles;

namespace Logging.MemoryDump
{
    /// <summary>
    /// Writes a dump of the current process into the log folder, so a hung process can be looked
    /// at after it is killed. Best effort: a failure is logged, because the caller goes on to kill
    /// the process anyway.
    /// </summary>
    public class ProcessMemoryDumper
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, SafeFileHandle hFile, int dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <param name="dumpType">A MINIDUMP_TYPE; 0 is MiniDumpNormal.</param>
        public void CreateMemoryDump(int dumpType)
        {
            Logger.Debug(">>");
            try
            {
                using (var process = Process.GetCurrentProcess())
                {
                    var filePath = Path.Combine(new LogBackendStore().GetDirectory(), process.ProcessName + "_" + process.Id + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".dmp");
                    using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                    {
                        if (!MiniDumpWriteDump(process.Handle, (uint)process.Id, fileStream.SafeFileHandle, dumpType, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero))
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                        }
                    }

                    Logger.Information("Memory dump written to '" + filePath + "'.");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("[AcknowledgedException] The memory dump could not be written.", ex);
            }
            Logger.Debug("<<");
        }
    }
}
