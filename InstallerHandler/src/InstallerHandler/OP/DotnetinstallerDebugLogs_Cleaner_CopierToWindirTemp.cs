/*
 * Handles a bootstrapper debug log based on whether a license key or token appears on this
 * process's command line. Without one, CopyToWindirTemp copies the log from the user temp folder
 * into the Windows temp folder; with one, DeleteFile runs a batch script from resources through
 * cmd.exe.
 */
using Common.FileSystem;
using Common.Process;
using InstallerHandler.Properties;
using Logging.Backend;
using System.IO;

namespace InstallerHandler.OP
{
    class DotnetinstallerDebugLogs_Cleaner_CopierToWindirTemp
    {
        public void CopyToWindirTemp()
        {
            var commandLineOfProgram = new CommandLineOfProgram(System.Environment.CommandLine);
            if (string.IsNullOrEmpty(commandLineOfProgram.Get_LicenseKeyOrToken()))
            {
                var debugLogName = "poeinstallerbootstrapper.log";
                string sourcePath = Path.Combine(System.IO.Path.GetTempPath(), debugLogName);
                string destinationPath = Path.Combine(new WindirTempDirectory_Computer().GetWindirTempDirectoryPath(), debugLogName);
                // The copy is skipped when no log exists in the user temp folder; otherwise it
                // goes through TryCopyFile_Logged.
                if (File.Exists(sourcePath)) new BestEffortFileManagement().TryCopyFile_Logged(sourcePath, destinationPath);
            }
        }

        public void DeleteFile()
        {
            var commandLineOfProgram = new CommandLineOfProgram(System.Environment.CommandLine);
            if (!string.IsNullOrEmpty(commandLineOfProgram.Get_LicenseKeyOrToken()))
            {
                new CommandLineProcessStarter().StartBatchFileContentWithCmdexe(Resources.DeleteDotnetinstallerDebugLog, new CommandLineProcessStarterOptions { RedirectStandardStreams = false });
            }
        }
    }
}
