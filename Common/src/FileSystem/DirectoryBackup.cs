/*
 * Replaces the destination directory with a copy of the source. It first removes any existing
 * destination through the best-effort recursive delete, then runs xcopy through cmd.exe.
 */
using System.IO;
using System.Reflection;
using Common.Process;
using Logging.Api;

namespace Common.FileSystem
{
    public class DirectoryBackup
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void BackupDirectory(string sourceDir, string destinationDir)
        {
            if (Directory.Exists(destinationDir))
            {
                var bestEffortFileManagement = new BestEffortFileManagement();
                bestEffortFileManagement.TryDeleteDirectoryRecursive(destinationDir);
            }

            // Trimming stops a trailing backslash from escaping the closing quote around the
            // source path in the command line.
            sourceDir = sourceDir.TrimEnd(Path.DirectorySeparatorChar);

            // see https://docs.microsoft.com/en-us/windows-server/administration/windows-commands/xcopy
            var command = $"cmd.exe /c \"xcopy \"{sourceDir}\" \"{destinationDir}\" /E /C /I /H /R /Y /J /Q\"";
            // The xcopy switches copy all subdirectories including empty ones (/E), continue after
            // errors (/C), treat the destination as a directory (/I), include hidden and system
            // files (/H), overwrite read-only files (/R), skip prompts (/Y), copy unbuffered (/J)
            // and list no file names (/Q).
            var options = new CommandLineProcessStarterOptions
            {
                RedirectStandardStreams = false
            };

            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(command, options);

            Logger.Information("<< " + sourceDir + " " + destinationDir);
        }
    }
}
