using System;
using System.IO;
using Common.Process;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// cmd.exe is the stand-in in stubs/bin, which the test command puts on PATH.
    /// </summary>
    public class CommandLineProcessStarterTests
    {
        [Fact]
        public void RunsACommandAndCapturesItsOutput()
        {
            var result = new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("cmd.exe /c echo hi");

            Assert.Equal(0, result.ExitStatus);
            Assert.Equal("hi" + Environment.NewLine, result.StandardOutput);
        }

        [Fact]
        public void OnlyCmdexeSlashCIsStarted()
        {
            // The prefix check is case-sensitive, so upper-case CMD.EXE is refused.
            Assert.Throws<ArgumentException>(() => new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("CMD.EXE /c echo hi"));
        }

        [Fact]
        public void CapturesStderrTheExitStatusAndRepairsUtf16Output()
        {
            // Status 3 is listed as a success, and the result still reports it unchanged.
            var failing = new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("cmd.exe /c sh -c \"echo oops >&2; exit 3\"", new CommandLineProcessStarterOptions { AdditionalSuccessExitStatuses = { 3 } });
            Assert.Equal(3, failing.ExitStatus);
            Assert.Equal("oops" + Environment.NewLine, failing.StandardError);

            // printf writes H and i each followed by a zero byte, which the starter reads as
            // UTF-16 and returns as "Hi".
            var utf16 = new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("cmd.exe /c printf \"H\\000i\\000\"");
            Assert.Equal("Hi" + Environment.NewLine, utf16.StandardOutput);
        }

        [Fact]
        public void BatchFilesRunAndTheStartedOneDeletesItself()
        {
            var victimPath = Path.GetTempFileName();
            // exit 4 ends the batch, so the echo after it never runs.
            var run = new CommandLineProcessStarter().RunBatchFileContentWithCmdexe("@echo off\r\ndel \"" + victimPath + "\"\r\nexit 4\r\necho not reached\r\n");
            Assert.Equal(4, run.ExitStatus);
            Assert.False(File.Exists(victimPath));
            Assert.DoesNotContain("not reached", run.StandardOutput);

            var starter = new CommandLineProcessStarter();
            var options = new CommandLineProcessStarterOptions();
            // %~f0 prints the batch file's own full path, and that file is gone once the wait
            // returns.
            var started = starter.WaitForProcess(starter.StartBatchFileContentWithCmdexe("@echo %~f0", options), options);
            var batchFilePath = started.StandardOutput.Trim();
            Assert.EndsWith(".bat", batchFilePath);
            Assert.False(File.Exists(batchFilePath));
        }
    }
}
