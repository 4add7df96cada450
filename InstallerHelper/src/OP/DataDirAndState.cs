/*
 * Keeps a backup copy of the license and proxy files in a separate backup directory so a later
 * install can read them back. Before uninstall, the backup directory is deleted, recreated and
 * filled with whichever of the two files exist. The install side reads values straight from the
 * backup and deletes the directory once installation goes ahead. File deletes and copies go
 * through best-effort helpers.
 */
using System.IO;
using System.Reflection;
using BrandingNS;
using Common.FileSystem;
using Configuration.Store;
using Logging.Api;
using Logging.OP;

namespace InstallerHelper.OP
{
    internal class DataDirAndState
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void BeforeUninstall_BackupState()
        {
            string dataDir_Backup_Dir = new ExoticDirectories().GetDataDir_Backup_Dir();
            // Clearing first means a file that is absent from the data directory leaves no older
            // copy behind; CreateDirectory then makes sure the target exists for the copies.
            new BestEffortFileManagement().TryDeleteDirectoryRecursive(dataDir_Backup_Dir, 10);
            Directory.CreateDirectory(dataDir_Backup_Dir);
            this.CopyFromDataDirToDataBackupDir_OneFile(ProductPathSymbolicName.DATADIR_licenseDOTtxt);
            this.CopyFromDataDirToDataBackupDir_OneFile(ProductPathSymbolicName.DATADIR_proxyDOTtxt);
            Logger.Debug("<< Copied files from <DataDir> to '" + dataDir_Backup_Dir + "'.");
        }

        public void DeleteDataBakDir()
        {
            string dataDir_Backup_Dir = new ExoticDirectories().GetDataDir_Backup_Dir();
            if (Directory.Exists(dataDir_Backup_Dir))
            {
                new BestEffortFileManagement().TryDeleteDirectoryRecursive(dataDir_Backup_Dir, 10);
            }
        }

        public string GetLicenseKeyFromDataBakDir()
        {
            // The key is logged through the license-key formatter rather than as raw text.
            string licenseKey = new StoreInDataDir(new ExoticDirectories().GetDataDir_Backup_Dir(), ProductPathSymbolicName.DATADIR_licenseDOTtxt).ReadString();
            Logger.Debug("<< '" + new StringForLoggingComputer().GetLicenseKeyOrTokenForLogging(licenseKey) + "'");
            return licenseKey;
        }

        public string GetProxyServerFromDataBakDir()
        {
            string proxyServer = new StoreInDataDir(new ExoticDirectories().GetDataDir_Backup_Dir(), ProductPathSymbolicName.DATADIR_proxyDOTtxt).ReadString();
            Logger.Debug("<< '" + proxyServer + "'");
            return proxyServer;
        }

        private void CopyFromDataDirToDataBackupDir_OneFile(ProductPathSymbolicName productPathSymbolicName)
        {
            string dataDir_Backup_Dir = new ExoticDirectories().GetDataDir_Backup_Dir();
            string path = new ProductPaths().GetFilePath(productPathSymbolicName);

            if (File.Exists(path))
            {
                Logger.Information("File '" + path + "' exists.");
                // The backup keeps only the file name, so the backup directory is flat, wherever
                // the file sits under the data directory.
                new BestEffortFileManagement().TryCopyFile(path, Path.Combine(dataDir_Backup_Dir, Path.GetFileName(path)));
            }
        }

        private void CopyFromDataBackupDirToDataDir_OneFile(ProductPathSymbolicName productPathSymbolicName)
        {
            string dataDir_Backup_Dir = new ExoticDirectories().GetDataDir_Backup_Dir();
            string path = new ProductPaths().GetFilePath(productPathSymbolicName);
            // Mirrors the backup naming above: the backup path is the backup directory plus the
            // target's file name.
            string pathBak = Path.Combine(dataDir_Backup_Dir, Path.GetFileName(path));
            if (File.Exists(pathBak))
            {
                Logger.Information("File '" + pathBak + "' exists.");

                // The parent directory is recreated because the uninstall removes the whole data
                // directory, which would leave the copy nowhere to land.
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }

                new BestEffortFileManagement().TryCopyFile(pathBak, path);
            }
        }
    }
}
