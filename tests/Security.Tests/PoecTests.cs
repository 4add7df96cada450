using System.Diagnostics;
using System.IO;
using BrandingNS;
using Logging.Shared;
using Xunit;

namespace Security.Tests
{
    public class PoecTests
    {
        /// <summary>
        /// Runs poec.exe in its own process and returns its exit code and standard error.
        /// </summary>
        internal static (int ExitCode, string Stderr) RunPoec(string arguments)
        {
            var poecPath = new DirectoryOfThisModule().GetDirectoryOfThisModule() + "poec.exe";
            // No one answers on standard input: a message box takes its first button.
            var startInfo = new ProcessStartInfo("mono", "\"" + poecPath + "\" " + arguments) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardInput = true };
            using (var process = Process.Start(startInfo))
            {
                // Closing standard input at once gives any prompt end of input instead of a wait.
                process.StandardInput.Close();
                // Standard error is read to its end before WaitForExit, so a full pipe cannot
                // block poec.
                var stderr = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, stderr);
            }
        }

        [Fact]
        public void RunsTheModulesMainAndReturnsItsExitCode()
        {
            // poec runs the named module's main and passes on its exit code, which this assembly's
            // Program sets.
            Assert.Equal(Program.ExitCode, RunPoec("Security.Tests").ExitCode);
        }

        [Fact]
        public void FailuresAreReportedAndExitWithOne()
        {
            var noArgument = RunPoec(string.Empty);
            Assert.Equal(1, noArgument.ExitCode);
            Assert.Contains("Unhandled exception", noArgument.Stderr);

            var logFilePath = Path.Combine(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR_DebugLogs), "poec.log");
            // The log may hold earlier runs, so only the text this run appends is checked.
            var lengthBefore = File.Exists(logFilePath) ? new FileInfo(logFilePath).Length : 0;
            var noSuchModule = RunPoec("NoSuchModule");
            Assert.Equal(1, noSuchModule.ExitCode);
            var newLogText = File.ReadAllText(logFilePath).Substring((int)lengthBefore);
            Assert.Contains("[Error]", newLogText);
            Assert.Contains("Unhandled exception. '", newLogText);
            Assert.Contains("NoSuchModule.dll", newLogText);
        }
    }
}
