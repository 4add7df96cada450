using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using BrandingNS;
using InstallerHelper;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Mono rebuilds the command line without the quotes that Windows keeps, so the quoted values
    /// that setup passes carry their quotes as \"...\".
    /// </summary>
    public class InstallerHelperTests : IClassFixture<VendorServerFixture>
    {
        private const string Key = "0123456789abcdef0123456789abcdefUS";

        private static readonly string DataDirectoryPath = new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR);

        private static readonly string LicenseFilePath = new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_licenseDOTtxt);

        private readonly VendorServerFixture vendorServer;

        /// <summary>
        /// Each test starts with no data or backup directory and with the override INI written by
        /// the fixture.
        /// </summary>
        public InstallerHelperTests(VendorServerFixture vendorServer)
        {
            this.vendorServer = vendorServer;
            vendorServer.WriteOverrideIni();
            foreach (var directoryPath in new[] { DataDirectoryPath, new ExoticDirectories().GetDataDir_Backup_Dir() })
            {
                if (Directory.Exists(directoryPath))
                {
                    Directory.Delete(directoryPath, true);
                }
            }
        }

        [Fact]
        public void ARefusedKeyStoresNothing()
        {
            // Exit code 1 leaves no license file, yet the install notice has already been posted.
            Assert.Equal(1, PoecTests.RunPoec($"InstallerHelper --Install --LicenseKey \\\"{Key}\\\" --IsSilent").ExitCode);

            Assert.False(File.Exists(LicenseFilePath));
            Assert.Contains("POST /api/v1/phishalert/addin_installed", vendorServer.ReadLog());
        }

        [Fact]
        public void ACancelInTheKeyBoxEndsEvenAnOfflineInstall()
        {
            // Without --IsSilent the key box opens, so the run goes to another task while xdotool
            // answers the box.
            var install = Task.Run(() => PoecTests.RunPoec("InstallerHelper --Install --AllowOffline \\\"1\\\""));
            // The box waits for its user, as Escape is its Cancel.
            using (var user = Process.Start("xdotool", "search --sync --name \"QuadaVia Phish Alert Button\" sleep 1 key --window %1 Escape"))
            {
                user.WaitForExit();
            }

            // One minute at most, so a hang fails the test instead of blocking it.
            Assert.True(install.Wait(60 * 1000));
            Assert.Equal(1, install.Result.ExitCode);
            // Canceling ends the run with exit code 1 even when offline is allowed.
            Assert.Contains("The installation was canceled.", install.Result.Stderr);
            Assert.False(File.Exists(LicenseFilePath));
        }

        [Fact]
        public void InstallOfflineUninstallAndUpgradeKeepTheKeyAndProxy()
        {
            // "_" is the empty-proxy placeholder, so no proxy file is written. Settings and the
            // icon cache are still written offline.
            Assert.Equal(0, PoecTests.RunPoec($"InstallerHelper --Install --LicenseKey \\\"{Key}\\\" --IsSilent --AllowOffline \\\"1\\\" --ProxyServer \\\"_\\\"").ExitCode);
            Assert.Equal(Key, File.ReadAllText(LicenseFilePath));
            Assert.False(File.Exists(new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_proxyDOTtxt)));
            Assert.Contains("\"report_button_text\":\"Phish Alert\"", File.ReadAllText(new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_Cache_pasDOTbin)));
            Assert.True(new FileInfo(new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_Cache_i16DOTbin)).Length > 0);

            // The file is written by hand so that the uninstall has a proxy to back up.
            File.WriteAllText(new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_proxyDOTtxt), "proxy.example:3128");
            Assert.Equal(0, PoecTests.RunPoec("InstallerHelper --Uninstall").ExitCode);
            Assert.Contains("POST /api/v1/phishalert/addin_uninstalled", vendorServer.ReadLog());
            Assert.False(File.Exists(LicenseFilePath));
            var backupDirectoryPath = new ExoticDirectories().GetDataDir_Backup_Dir();
            // The uninstall moves the key into the backup directory.
            Assert.Equal(Key, File.ReadAllText(Path.Combine(backupDirectoryPath, "license.txt")));

            // The upgrade's own key check goes through the backed-up proxy, which can't be
            // reached, and an upgrade goes on past a failed check.
            Assert.Equal(0, PoecTests.RunPoec("InstallerHelper --Install --ProductUpgrade \\\"1\\\"").ExitCode);
            // The upgrade restores the key and proxy from the backup and removes the backup
            // directory.
            Assert.Equal(Key, File.ReadAllText(LicenseFilePath));
            Assert.Equal("proxy.example:3128", File.ReadAllText(new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_proxyDOTtxt)));
            Assert.False(Directory.Exists(backupDirectoryPath));
            // The file is removed so that later readers find no proxy.
            File.Delete(new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_proxyDOTtxt));
        }

        [Fact]
        public void TheCommandLineSwitchesAndThePlaceholder()
        {
            // Giving a key makes the run silent even without --IsSilent, and "_" reads as an empty
            // proxy.
            var withKey = new CommandLineOfProgram($"poec.exe InstallerHelper --Install --LicenseKey \"{Key}\" --ProxyServer \"_\"");
            Assert.True(withKey.Is_Install());
            Assert.True(withKey.IsSilent());
            Assert.False(withKey.Is_AllowOffline());
            Assert.Equal(string.Empty, withKey.GetProxyServer());
            Assert.DoesNotContain(Key, withKey.GetCommandLineForLogging());

            // "_" as the key reads as empty and no longer implies silent. PRODUCT_UPGRADE counts
            // only with the value 1.
            var placeholders = new CommandLineOfProgram("poec.exe InstallerHelper --Install --LicenseKey \"_\" --ProductUpgrade \"2\"");
            Assert.Equal(string.Empty, placeholders.Get_LicenseKeyOrToken());
            Assert.False(placeholders.Is_ProductUpgrade());
            Assert.False(placeholders.IsSilent());
            Assert.True(new CommandLineOfProgram("poec.exe InstallerHelper --Uninstall --IsSilent").IsSilent());
        }
    }
}
