using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using CAWithoutDependencies;
using InstallerHandler;
using Logging.Shared;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// msiexec is the stand-in in stubs/bin, which logs what it was asked into the temporary
    /// folder; the product's Add/Remove Programs entries are written into Mono's registry.
    /// </summary>
    public class InstallerHandlerTests : IDisposable
    {
        /// <summary>
        /// Thirty-two characters followed by the US instance suffix.
        /// </summary>
        private const string Key = "0123456789abcdef0123456789abcdefUS";

        private const string UninstallKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private const string ProductName = "QuadaVia Phish Alert Button";

        /// <summary>
        /// The fixed key name is looked up directly. The previous-generation entry gets a random
        /// key name, so it can only be found by its DisplayName.
        /// </summary>
        private static readonly string ProductKeyName = "{F4410196-6904-4B3D-B8BC-D92EB60C9431}";

        private static readonly string PreviousGenerationKeyName = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";

        private static readonly string MsiexecLogFilePath = Path.Combine(Path.GetTempPath(), "msiexec.log");

        private static readonly string CurrentVersion = new VersionOfProduct().GetVersionOfProduct().ToString();

        /// <summary>
        /// xUnit creates an instance per test, so clearing here keeps entries left by an earlier
        /// run from affecting this one.
        /// </summary>
        public InstallerHandlerTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            // The entries live in the 32-bit view of the uninstall key.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var uninstallKey = baseKey.CreateSubKey(UninstallKeyName))
            {
                // With false, a missing subkey is not an error.
                uninstallKey.DeleteSubKeyTree(ProductKeyName, false);
                uninstallKey.DeleteSubKeyTree(PreviousGenerationKeyName, false);
            }
        }

        private static void WriteUninstallEntry(string keyName, string displayName, string displayVersion)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var key = baseKey.CreateSubKey(UninstallKeyName + @"\" + keyName))
            {
                key.SetValue("DisplayName", displayName);
                key.SetValue("DisplayVersion", displayVersion);
            }
        }

        /// <returns>The exit code, the output, and what msiexec was asked meanwhile.</returns>
        private static (int ExitCode, string Output, string Msiexec) RunInstallerHandler(string arguments)
        {
            // The log file only grows across runs; skipping its earlier length returns just this
            // run's requests.
            var lengthBefore = File.Exists(MsiexecLogFilePath) ? new FileInfo(MsiexecLogFilePath).Length : 0;
            var startInfo = new ProcessStartInfo("mono", $"\"{new DirectoryOfThisModule().GetDirectoryOfThisModule()}InstallerHandler.exe\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
            using (var process = Process.Start(startInfo))
            {
                // Closing stdin gives any prompt end-of-file instead of a wait.
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                var msiexec = File.Exists(MsiexecLogFilePath) ? File.ReadAllText(MsiexecLogFilePath).Substring((int)lengthBefore) : string.Empty;
                return (process.ExitCode, output, msiexec);
            }
        }

        [Fact]
        public void SetupRunsTheMsiQuietlyWithTheRestOfItsCommandLine()
        {
            // The escaped quotes reach the handler as quotes, and msiexec receives LICENSEKEY
            // without them.
            var run = RunInstallerHandler($"LICENSEKEY=\\\"{Key}\\\" TEST=1");

            Assert.Equal(0, run.ExitCode);
            // The MSI comes from the handler's own folder, and /qn is added to the rest of the
            // command line.
            Assert.Contains($"/i package '{new DirectoryOfThisModule().GetDirectoryOfThisModule()}PhishAlertButtonSetup.msi' properties ['LICENSEKEY={Key}', 'TEST=1'] options ['/qn']", run.Msiexec);
            Assert.DoesNotContain("/X", run.Msiexec);
        }

        [Fact]
        public void OlderVersionsAreRemovedFirstAndTheSameVersionStopsSetup()
        {
            WriteUninstallEntry(ProductKeyName, ProductName, "1.9.0.0");
            WriteUninstallEntry(PreviousGenerationKeyName, "Phish Alert", "1.2.5.229");
            var upgrade = RunInstallerHandler("/qn");
            Assert.Equal(0, upgrade.ExitCode);
            // msiexec receives the product codes in lower case.
            Assert.Contains($"/X {PreviousGenerationKeyName.ToLowerInvariant()}: removed", upgrade.Msiexec);
            Assert.Contains($"/X {ProductKeyName.ToLowerInvariant()}: removed", upgrade.Msiexec);
            // Removal must come before the install.
            Assert.True(upgrade.Msiexec.IndexOf("/X", StringComparison.Ordinal) < upgrade.Msiexec.IndexOf("/i ", StringComparison.Ordinal));

            // The same version of the product stops setup before msiexec is asked anything,
            // whatever the previous generation's version.
            WriteUninstallEntry(PreviousGenerationKeyName, "Phish Alert", "2.0.0.0");
            WriteUninstallEntry(ProductKeyName, ProductName, CurrentVersion);
            var same = RunInstallerHandler("/qn");
            Assert.Contains($"Installation failed. Please uninstall '{ProductName} {CurrentVersion}'", same.Output);
            Assert.Equal(string.Empty, same.Msiexec);
        }

        [Fact]
        public void AnInstalledProductOfTheSameNameStopsSetupWhateverItsVersion()
        {
            var stop = new StopInstallIfProductInstalled(ProductName, CurrentVersion);
            // With nothing installed, setup goes on.
            Assert.False(stop.Do_ShouldInstallerStop().Bool);

            // Every installed version stops setup, each with its own message: older, equal, newer
            // and unparsable.
            var messages = new Dictionary<string, string>
            {
                { "1.0", "we do not support upgrading from" },
                { CurrentVersion, "You are installing" },
                { "99.0", "You are trying to perform downgrade." },
                { "garbled", "is not a valid version." },
            };
            foreach (var message in messages)
            {
                // An upper-case DisplayName still matches, because names are compared
                // case-insensitively.
                WriteUninstallEntry(ProductKeyName, ProductName.ToUpperInvariant(), message.Key);
                var result = stop.Do_ShouldInstallerStop();
                Assert.True(result.Bool);
                Assert.Contains(message.Value, result.ErrorMessage);
            }

            Assert.True("phish alert".EqualsCaseInsensitivelyMultiple(new List<string> { "Other", "Phish Alert" }));
            // The whole name must match; a longer name does not count.
            Assert.False("Phish Alert 2".EqualsCaseInsensitivelyMultiple(new List<string> { "Phish Alert" }));
        }

        [Fact]
        public void TheCommandLineSaysUpgradeKeyAndWhetherToHideTheConsole()
        {
            var commandLine = new CommandLineOfProgram($"Setup.exe /qn LICENSEKEY=\"{Key}\" PRODUCT_UPGRADE=1");
            // PRODUCT_UPGRADE counts only with its value quoted.
            Assert.False(commandLine.Is_ProductUpgrade());
            Assert.True(new CommandLineOfProgram("Setup.exe PRODUCT_UPGRADE=\"1\"").Is_ProductUpgrade());
            Assert.Equal(Key, commandLine.Get_LicenseKeyOrToken());
            // The key is masked in the text meant for logging.
            Assert.DoesNotContain(Key, commandLine.GetCommandLineForLogging());
            // /qn keeps the console shown, while no switches at all hide it.
            Assert.False(commandLine.GetShouldHideConsole());
            Assert.True(new CommandLineOfProgram("Setup.exe").GetShouldHideConsole());

            Assert.True(new SomeSystemRequirements().AreRequirementsMet().Bool);
        }
    }
}
