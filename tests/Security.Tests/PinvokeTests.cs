using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Pinvoke;
using Pinvoke.Kernel32Dll;
using Pinvoke.User32Dll;
using Pinvoke.User32Dll.NativeTypes;
using Xunit;
using ToolHelp = Pinvoke.Api_Ms_Win_Core_ToolHelpDll;

namespace Security.Tests
{
    public class PinvokeTests
    {
        private static readonly uint OwnPid = (uint)Process.GetCurrentProcess().Id;

        private static string ReadProcField(string filePath, string fieldName)
        {
            return File.ReadAllLines(filePath).First(l => l.StartsWith(fieldName + ":")).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)[1];
        }

        [Fact]
        public void TheParentPidIsTheOneLinuxKnows()
        {
            Assert.Equal(uint.Parse(ReadProcField("/proc/self/status", "PPid")), new NtdllDll().GetParentPid(OwnPid));
        }

        [Fact]
        public void TheSnapshotHoldsThisProcessWithItsProgramFile()
        {
            var programFilePath = Path.GetFullPath(Environment.GetCommandLineArgs()[0]);
            var snapshot = ToolHelp.NativeMethods.CreateToolhelp32Snapshot(ToolHelp.NativeTypes.SnapshotFlags.Process, 0);
            Assert.NotEqual(Pinvoke.Kernel32Dll.NativeTypes.INVALID_HANDLE_VALUE, snapshot);
            try
            {
                var entry = new ToolHelp.NativeTypes.PROCESSENTRY32 { dwSize = (uint)Marshal.SizeOf(typeof(ToolHelp.NativeTypes.PROCESSENTRY32)) };
                var more = ToolHelp.NativeMethods.Process32First(snapshot, ref entry);
                while (more && entry.th32ProcessID != OwnPid)
                {
                    more = ToolHelp.NativeMethods.Process32Next(snapshot, ref entry);
                }
                Assert.True(more);
                Assert.Equal(Path.GetFileName(programFilePath), entry.szExeFile);
            }
            finally
            {
                Pinvoke.Kernel32Dll.NativeMethods.CloseHandle(snapshot);
            }

            var processHandle = Pinvoke.Kernel32Dll.NativeMethods.OpenProcess(0x1000, false, OwnPid);
            Assert.True(new Kernel32Dll().QueryFullProcessImageName(processHandle, 0, out var exeName));
            Assert.Equal(programFilePath, exeName);
            Pinvoke.Kernel32Dll.NativeMethods.CloseHandle(processHandle);
        }

        [Fact]
        public void TheMemorySizeIsTheMachines()
        {
            Assert.True(Pinvoke.Kernel32Dll.NativeMethods.GetPhysicallyInstalledSystemMemory(out var kibibytes));
            Assert.Equal(ulong.Parse(ReadProcField("/proc/meminfo", "MemTotal")), kibibytes);
        }

        [DllImport("libc")]
        private static extern int dup(int fd);

        [DllImport("libc")]
        private static extern int dup2(int oldFd, int newFd);

        [Fact]
        public void MessageBoxReadsTheAnswerAndTakesTheFirstButtonAtTheEnd()
        {
            var answerFilePath = Path.GetTempFileName();
            File.WriteAllText(answerFilePath, "maybe\nno\n");
            var savedStdin = dup(0);
            try
            {
                using (var answers = File.OpenRead(answerFilePath))
                {
                    dup2((int)answers.SafeFileHandle.DangerousGetHandle(), 0);
                }

                var user32 = new User32Dll();
                Assert.Equal(MessageBoxResult.No, user32.MessageBox(IntPtr.Zero, "Remove?", "Test", MessageBoxType.YesNo));
                Assert.Equal(MessageBoxResult.Yes, user32.MessageBox(IntPtr.Zero, "Remove?", "Test", MessageBoxType.YesNo));
            }
            finally
            {
                dup2(savedStdin, 0);
                File.Delete(answerFilePath);
            }
        }
    }
}
