/*
 * Copies every file under the debug-logs directory, recursively, into the Windows temp directory.
 * Any exception is logged and swallowed, so the caller's result is unaffected. Program calls this
 * after an install and before an uninstall.
 */
using System;
using System.Reflection;
using BrandingNS;
using Common.FileSystem;
using Logging.Api;
using Logging.Backend;

namespace InstallerHelper.OP
{
    internal class DebugLogsDirectoryToTemporaryDir_Backup
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void BackupDebugLogsDirectoryToTemporaryDir()
        {
            try
            {
                new BestEffortFileManagement().TryCopyFilesInDirectoryRecursive(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR_DebugLogs), "*", new WindirTempDirectory_Computer().GetWindirTempDirectoryPath());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            Logger.Debug("<<");
        }
    }
}
