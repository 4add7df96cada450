/*
 * File and directory operations that catch and log exceptions instead of throwing, so a caller can
 * carry on after a locked or missing file. Missing source paths make most methods return at once.
 * TryMoveDirectory clears its destination through TryDeleteDirectoryRecursive, which retries for a
 * time window. TryCopyFilesInDirectoryRecursive copies each file through TryCopyFile, so per-file
 * failures are logged and skipped.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Logging.Api;
using Logging.OP;

namespace Common.FileSystem
{
    public class BestEffortFileManagement
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A missing directory returns silently. A failed delete of one file is logged and the loop
        /// moves on to the next file.
        /// </summary>
        public void TryDeleteFilesInDirectory(string directoryPath, string glob)
        {
            if (!Directory.Exists(directoryPath))
                return;

            // glob e.g. *.*
            try
            {
                // EnumerateFiles is lazy, so an error while listing can surface inside the
                // foreach; the outer catch then logs it and the remaining files are skipped.
                var allFiles = Directory.EnumerateFiles(directoryPath, glob);
                foreach (var file in allFiles)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        // File may currently in use
                        Logger.Information("[AcknowledgedException] File.Delete '" + file + "' failed. " + ex.Message + ".");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Information("[AcknowledgedException] " + ex.Message + ".");
            }
        }

        /// <summary>
        /// Creates the destination if needed and copies each matching file into it under the same
        /// file name, overwriting any existing copy.
        /// </summary>
        public void TryCopyFilesInDirectoryRecursive(string sourceDirectoryPath, string glob, string destinationDirectoryPath)
        {
            if (!Directory.Exists(sourceDirectoryPath))
                return;

            try
            {
                if (!Directory.Exists(destinationDirectoryPath))
                    Directory.CreateDirectory(destinationDirectoryPath);

                var allFiles = Directory.EnumerateFiles(sourceDirectoryPath, glob);
                foreach (var filePath in allFiles)
                {
                    TryCopyFile(filePath, Path.Combine(destinationDirectoryPath, Path.GetFileName(filePath)));
                }
            }
            catch (Exception ex)
            {
                Logger.Information("[AcknowledgedException] " + ex.Message + ".");
            }
        }

        /// <summary>
        /// Deletes the tree once, then retries once per second until it succeeds or the window runs
        /// out. With the default 10 the loop runs while under 10000 ms, sleeping 1000 ms before
        /// each try, so there are about 10 retries. A value of zero or less disables the retries.
        /// Failure is never reported to the caller.
        /// </summary>
        public void TryDeleteDirectoryRecursive(string directoryPath, int timeSpanToRetryDeletingInSeconds = 10)
        {
            Logger.Debug(">> '" + directoryPath + "'");
            // see https://stackoverflow.com/questions/5453203/why-does-a-directory-delete-fail-in-the-same-process-after-all-of-the-files

            directoryPath = directoryPath.TrimEnd(Path.DirectorySeparatorChar);

            if (!Directory.Exists(directoryPath))
                return;

            var isSuccess = false;

            try
            {
                Directory.Delete(directoryPath, true);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                // I keep seeing situations where the deleting of the directory tree fails.
                // Probable cause: Something still has a file open in the directory tree.

                const string handleDotExe = @"c:\temp\bin\SysinternalsSuite\handle.exe";

                // Diagnostics run only when the tool exists at this fixed path. Its output is only
                // logged, and no handle is closed.
                if (File.Exists(handleDotExe))
                {
                    // see https://docs.microsoft.com/en-us/sysinternals/downloads/handle

                    // To avoid sending the console window to the bottom while a UI Application dialog has the focus, use:
                    //      -nobanner -a

                    var command = "cmd.exe /c \"" + handleDotExe + " -nobanner -a \"" + directoryPath + "\"\"";
                    var resultOfWaitForProcess = new Process.CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(command);

                    Logger.Warning("Could not delete recursively directory '" + directoryPath + "'. Exception '" + ex.Message + "'. handle.exe returned '" + resultOfWaitForProcess.ToStringForLogging() + "'.");
                }
                Logger.Information("[AcknowledgedException] " + ex.Message + ".");
            }

            if (!isSuccess && timeSpanToRetryDeletingInSeconds > 0)
            {
                var retryStartTime = System.DateTime.Now;
                while (!isSuccess && (System.DateTime.Now - retryStartTime).TotalMilliseconds < timeSpanToRetryDeletingInSeconds * 1000)
                {
                    System.Threading.Thread.Sleep(1000);
                    try
                    {
                        // Exceptions from these retries are swallowed without logging; only the
                        // first failure is logged.
                        Directory.Delete(directoryPath, true);
                        isSuccess = true;
                    }
                    catch
                    {
                    }
                }
            }
            Logger.Debug("<< '" + directoryPath + "'");
        }

        /// <summary>
        /// Directory.Move fails when the destination exists, so the destination is deleted first.
        /// If that delete does not finish within the retry window, the Move error is logged and the
        /// source stays in place.
        /// </summary>
        public void TryMoveDirectory(string sourceDirName, string destDirName)
        {
            // Move() needs destination not to exist
            TryDeleteDirectoryRecursive(destDirName);

            try
            {
                Directory.Move(sourceDirName, destDirName);
            }
            catch (Exception ex)
            {
                Logger.Information("[AcknowledgedException] " + ex.Message + ".");
            }
        }

        /// <summary>
        /// Overwrites the destination. Any exception, such as a missing source or a locked
        /// destination, yields false after logging.
        /// </summary>
        public bool TryCopyFile(string sourceFilePath, string destinationFilePath)
        {
            var isSuccess = false;

            try
            {
                File.Copy(sourceFilePath, destinationFilePath, true);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                Logger.Information("[AcknowledgedException] sourceFileName '" + sourceFilePath + "' destFilePath '" + destinationFilePath + "' " + ex.Message + ".");
            }

            return isSuccess;
        }

        public bool TryCopyFile_Logged(string sourceFilePath, string destinationFilePath)
        {
            var isSuccess = TryCopyFile(sourceFilePath, destinationFilePath);

            Logger.Debug($"<< sourceFilePath '{sourceFilePath}' destinationFilePath '{destinationFilePath} result {isSuccess}.");
            return isSuccess;
        }

        /// <summary>
        /// Returns true when the file is already absent. If the delete fails, the file is renamed
        /// to the path plus "_", e.g. "a.log" to "a.log_", to free the original path. File.Move
        /// does not overwrite, so an existing "a.log_" makes the rename fail. The result only
        /// checks whether the original path is gone.
        /// </summary>
        public bool TryDeleteFile(string filePath)
        {
            if (!File.Exists(filePath))
                return true;

            try
            {
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                Logger.Information("[AcknowledgedException] File.Delete '" + filePath + "' failed. " + ex.Message + ".");

                try
                {
                    File.Move(filePath, filePath + "_");
                }
                catch (Exception ex2)
                {
                    Logger.Information("[AcknowledgedException] File.Move '" + filePath + "' '" + filePath + "_' failed. " + ex2.Message + ".");
                }
            }

            return !File.Exists(filePath);
        }
    }
}
