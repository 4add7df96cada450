/*
 * Runs Windows command lines through cmd.exe and collects their exit status and output. A
 * CommandLineProcessStarter instance first requires the line to begin with "cmd.exe /c". It then
 * starts cmd.exe with the rest as arguments and, when redirection is on, passes each output and
 * error line through StandardStreamStyleStringToStringConversion into buffers held on the
 * instance. WaitForProcess blocks, packs the exit status and buffered text into a
 * ResultOfWaitForProcess, and logs success or failure against the allowed exit statuses. Each
 * start replaces the instance's buffers and options, so wait on a process through the instance
 * that started it, one process at a time.
 */
using Logging.Api;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace Common.Process
{
    // The name on non CommandLineCmd is there just for partititonisation on application level on this level
    public class CommandLineProcessStarter
    {
        /// <summary>
        /// Used by both data handlers: each received line is converted before it is buffered or
        /// echoed.
        /// </summary>
        private readonly StandardStreamStyleStringToStringConversion standardStreamStyleStringToStringConversion = new StandardStreamStyleStringToStringConversion();
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set by each start call and read later by the data handlers, on their callback threads,
        /// to decide whether to echo lines to the console.
        /// </summary>
        private CommandLineProcessStarterOptions commandLineProcessStarterOptions;

        public System.Diagnostics.Process StartCommandLineStartingWithCmdexe(string commandLineStartingWithCmdexe, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            System.Diagnostics.Process process = null;

            // Stored before anything else so the handlers attached below see the options of this
            // start.
            this.commandLineProcessStarterOptions = commandLineProcessStarterOptions;

            var helper = new CommandLineStartingWithCmdexeComputer(commandLineStartingWithCmdexe, commandLineProcessStarterOptions);

            // The prefix must match exactly, so a line with leading spaces is rejected with
            // ArgumentException before any logging or process creation.
            if (!helper.StartsWithCmdExeSlashC())
            {
                throw new ArgumentException($"Command line must start with '{CommandLineStartingWithCmdexeComputer.CmdExeSlashC}'. Given command line is '{commandLineStartingWithCmdexe}'.", nameof(commandLineStartingWithCmdexe));
            }

            // Drops the leading "cmd.exe" and the spaces after it, because cmd.exe is set as
            // FileName below; e.g. "cmd.exe /c dir C:\" gives "/c dir C:\".
            string arguments = helper.GetCommandLineArguments();
            // Empty when logging of the command line is turned off, which makes the message below
            // end right after "Starting process".
            string commandLineForLogging = helper.GetCommandLineForLogging();

            string log_message_starting = $">> Starting process" + (!string.IsNullOrEmpty(commandLineForLogging) ?$" with command line '{commandLineForLogging}'." : "." );

            Logger.Information(log_message_starting);

            // UseShellExecute must be false for the stream redirection set below to be allowed;
            // CreateNoWindow keeps the console window hidden.
            var start_info = new ProcessStartInfo()
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                FileName = "cmd.exe",
                Arguments = arguments
            };

            // The callback may change any start setting, but it runs before the redirect flags are
            // set, so with RedirectStandardStreams on those two flags end up true whatever the
            // callback did.
            if (commandLineProcessStarterOptions.Callback_OverwriteMembersOfProcessStartInfo != null)
                commandLineProcessStarterOptions.Callback_OverwriteMembersOfProcessStartInfo(start_info);

            // Fresh buffers on every start discard the output of any earlier process started by
            // this instance. Without redirection they stay empty, and the result carries empty
            // strings.
            stdoutContent = new StringBuilder();
            stderrContent = new StringBuilder();

            if (commandLineProcessStarterOptions.RedirectStandardStreams)
            {
                start_info.RedirectStandardOutput = true;
                start_info.RedirectStandardError = true;
            }

            process = new System.Diagnostics.Process { StartInfo = start_info };

            if (commandLineProcessStarterOptions.RedirectStandardStreams)
            {
                // Handlers are attached before Start so no early line is missed.
                process.OutputDataReceived += new DataReceivedEventHandler(this.OutputDataReceivedHandler);
                process.ErrorDataReceived += new DataReceivedEventHandler(this.ErrorDataReceivedHandler);
            }            

            process.Start();

            if (commandLineProcessStarterOptions.RedirectStandardStreams)
            {
                // Asynchronous line reading can only begin after Start. Reading both streams this
                // way keeps the child from stalling on a full pipe while the caller does other
                // work.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            // Returned still running; pass it to WaitForProcess on this same instance to get its
            // buffered output.
            return process;
        }

        public System.Diagnostics.Process StartCommandLineStartingWithCmdexe(string commandLineStartingWithCmdexe)
        {
            // Default options: the command line is logged, streams are redirected, nothing is
            // echoed, and only exit status 0 counts as success.
            return StartCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe, new CommandLineProcessStarterOptions());
        }

        public ResultOfWaitForProcess WaitForProcess(System.Diagnostics.Process process, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            // The parameterless wait also waits until the asynchronous reads reach end of stream,
            // so the buffers are complete when copied below.
            process.WaitForExit();

            var result = new ResultOfWaitForProcess
            {
                ExitStatus = process.ExitCode,
                StandardOutput = stdoutContent.ToString(),
                StandardError = stderrContent.ToString(),
            };

            // ExitCode was read above because it is no longer available once Close releases the
            // process resources.
            process.Close();
            string stdoutOrStderr = string.Empty;

            if (!string.IsNullOrEmpty(result.StandardError))
            {
                stdoutOrStderr = $"STDERR '{result.StandardError}'.";
            }
            if (!string.IsNullOrEmpty(result.StandardOutput))
            {
                if(!string.IsNullOrEmpty(stdoutOrStderr))
                    stdoutOrStderr += " ";
                // let's not log here the full output, it might take 50MB surprisingly even for a simple 'ver'
                string cut_out_beginning = ExtractorFromString_Start(result.StandardOutput, 300);
                stdoutOrStderr += $"STDOUT '{cut_out_beginning}'.";
            }
            
            // Exit status 0 always counts as success. With AdditionalSuccessExitStatuses {1},
            // status 1 is logged as information and status 2 as error. Either way the result is
            // returned and nothing is thrown.
            List<int> successExitStatuses = new List<int>() { 0 };
            // Null options leave 0 as the only success status.
            if (commandLineProcessStarterOptions != null)
                successExitStatuses.AddRange( commandLineProcessStarterOptions.AdditionalSuccessExitStatuses );

            if (successExitStatuses.Contains(result.ExitStatus))
                Logger.Information($"Process finished and succeeded. Exit status {result.ExitStatus}. {stdoutOrStderr}");
            else
                Logger.Error($"Process finished and failed. Exit status {result.ExitStatus}. {stdoutOrStderr}");

            return result;
        }

        public ResultOfWaitForProcess WaitForProcess(System.Diagnostics.Process process)
        {
            return WaitForProcess(process, new CommandLineProcessStarterOptions());
        }

        public ResultOfWaitForProcess RunCommandLineStartingWithCmdexe(string commandLineStartingWithCmdexe, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            System.Diagnostics.Process process = StartCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe, commandLineProcessStarterOptions);
            return WaitForProcess(process, commandLineProcessStarterOptions);
        }

        public ResultOfWaitForProcess RunCommandLineStartingWithCmdexe(string commandLineStartingWithCmdexe)
        {
            return RunCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe, new CommandLineProcessStarterOptions());
        }

        public ResultOfWaitForProcess RunBatchFileContentWithCmdexe(string batchFileContent, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            ResultOfWaitForProcess result = null;

            // The wait happens inside the using block, so the temp file is deleted only after
            // cmd.exe has finished running it.
            using (var temporaryFileWithAutoDelete = new TemporaryFileWithAutoDelete(".bat"))
            {
                File.WriteAllText(temporaryFileWithAutoDelete.FilePath, batchFileContent);
                // The path is quoted so a temp directory containing spaces still forms a single
                // argument.
                string commandLine = $"cmd.exe /c call \"{temporaryFileWithAutoDelete.FilePath}\"";
                System.Diagnostics.Process process = StartCommandLineStartingWithCmdexe(commandLine, commandLineProcessStarterOptions);
                result = WaitForProcess(process, commandLineProcessStarterOptions);
            }

            return result;
        }

        public System.Diagnostics.Process StartBatchFileContentWithCmdexe(string batchFileContent, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            // Nothing waits here to delete the file, so the script gets a last line that deletes
            // itself. %~f0 expands to the script's own full path, and exit then ends cmd.exe.
            string batFilePath = new TempFilePath().CreateTempFilePath(".bat");
            File.WriteAllText(
                batFilePath,
                batchFileContent + Environment.NewLine +
                "del \"%~f0\" & exit" + Environment.NewLine
                );
            string commandLine = $"cmd.exe /c \"{batFilePath}\"";
            return StartCommandLineStartingWithCmdexe( commandLine, commandLineProcessStarterOptions);
        }

        public ResultOfWaitForProcess RunBatchFileContentWithCmdexe(string batchFileContent)
        {
            return RunBatchFileContentWithCmdexe(batchFileContent, new CommandLineProcessStarterOptions());
        }

        // if count is gt than text length, return whole text
        private string ExtractorFromString_Start(string text, int count)
        {
            // E.g. a 50-character text with count 300 is returned whole, while a 1000-character
            // one yields its first 300 characters.
            if (count >= text.Length)
                return text;
            else
                return text.Substring(0, count);
        }

        /// <summary>
        /// Filled from event-handler threads while the process runs, read by WaitForProcess, and
        /// replaced on every start.
        /// </summary>
        StringBuilder stdoutContent = new StringBuilder();
        StringBuilder stderrContent = new StringBuilder();

        private void OutputDataReceivedHandler(object sender, DataReceivedEventArgs e)
        {
            try
            {

                // A null Data marks the end of the stream and is not appended.
                if (e.Data != null)
                {
                    // Each line gets Environment.NewLine appended, so the collected text ends with
                    // a newline whenever any line arrived.
                    stdoutContent.Append(
                        standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data) +
                        Environment.NewLine);

                    // The echo goes to this program's own console, after conversion, in addition
                    // to the buffer.
                    if (commandLineProcessStarterOptions.WhenRedirectingStandardStreams_AlsoWriteToPreviousStandardStreams)
                    {
                        System.Console.Out.WriteLine(standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data));
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and not rethrown out of the handler.
                Logger.Error(exception);
            }
        }

        private void ErrorDataReceivedHandler(object sender, DataReceivedEventArgs e)
        {
            try
            {
                if (e.Data != null)
                {
                    // Same handling as standard output, but into the stderr buffer and echoed to
                    // Console.Error.
                    stderrContent.Append(
                        standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data) +
                        Environment.NewLine);

                    if (commandLineProcessStarterOptions.WhenRedirectingStandardStreams_AlsoWriteToPreviousStandardStreams)
                    {
                        System.Console.Error.WriteLine(standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data));
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }
    }

    // http://stackoverflow.com/a/33443338
    // Converts console output where every second char is \0 into a plain string.
    internal class StandardStreamStyleStringToStringConversion
    {
        /// <summary>
        /// Returns empty for null, for empty and for a lone "\0". Other single characters, and
        /// longer strings that fail the pattern test, come back unchanged.
        /// </summary>
        public string StandardStreamStyleStringToString(string textAsStandardStreamStyleString)
        {
            if (string.IsNullOrEmpty(textAsStandardStreamStyleString))
                return string.Empty;

            if (textAsStandardStreamStyleString == "\0")
                return string.Empty;

            if (textAsStandardStreamStyleString.Length == 1)
            {
                return textAsStandardStreamStyleString;
            }

            // "H e l l o   W o r l d   W o r l d\0 \0\0 \0H e l l o\0 \0\0 \0W o r l d\0 \0\0 \0\0 \0\0 \0"

            bool knowsToBeStrangeJunkFormat = AreOnlyEvenCharsBackslashZero(textAsStandardStreamStyleString);
            string result = textAsStandardStreamStyleString;

            // Converted only when the sampled pattern matched and the length is even, so the chars
            // pair into whole UTF-16 code units; an odd-length match passes through unchanged.
            if (knowsToBeStrangeJunkFormat && textAsStandardStreamStyleString.Length % 2 == 0 )
            {
                // need to get ASCII bytes, here direct cast is ok because we know << 127 these chars will be
                List<byte> bytes = new List<byte>( textAsStandardStreamStyleString.Length - 2 );
                foreach (char ch in textAsStandardStreamStyleString)
                {
                    // The cast keeps the low byte of each char. E.g. "H\0i\0" gives bytes
                    // 72,0,105,0, which Encoding.Unicode (UTF-16 little-endian) decodes to "Hi".
                    bytes.Add( ( byte )ch );
                }

                result = Encoding.Unicode.GetString( bytes.ToArray() );
            }

            return result;
        }

        /// <summary>
        /// The test actually run is that odd positions hold \0 and even positions do not, checked
        /// over at most the first ten characters. So "H\0i\0" passes, "Hi" fails at index 1, and
        /// characters after the tenth are never looked at.
        /// </summary>
        private bool AreOnlyEvenCharsBackslashZero(string textAsStandardStreamStyleString)
        {
            // need at least two chars to be a junk
            if (textAsStandardStreamStyleString.Length < 2)
                return false;

            bool knowsToBeStrangeJunkFormat = true;
            int length = textAsStandardStreamStyleString.Length > 10 ? 10 : textAsStandardStreamStyleString.Length;
            for (int i = 0; i < length; i++)
            {
                if( i%2 == 0 && textAsStandardStreamStyleString[i] == 0 )
                {
                    knowsToBeStrangeJunkFormat = false;
                    break;
                }

                if (i % 2 == 1 && textAsStandardStreamStyleString[i] != 0)
                {
                    knowsToBeStrangeJunkFormat = false;
                    break;
                }
            }

            return knowsToBeStrangeJunkFormat;
        }
    }

    /// <summary>
    /// Splits a command line into the arguments cmd.exe receives and the text the log shows.
    /// </summary>
    internal class CommandLineStartingWithCmdexeComputer 
    {
        private readonly string commandLineStartingWithCmdexe;
        private readonly CommandLineProcessStarterOptions commandLineProcessStarterOptions;

        public const string CmdExeSlashC = "cmd.exe /c";
        public const string CmdExe = "cmd.exe";

        public CommandLineStartingWithCmdexeComputer( string commandLineStartingWithCmdexe , CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            this.commandLineStartingWithCmdexe = commandLineStartingWithCmdexe;
            this.commandLineProcessStarterOptions = commandLineProcessStarterOptions;
        }

        public bool StartsWithCmdExeSlashC()
        {
            return commandLineStartingWithCmdexe.StartsWith(CmdExeSlashC);
        }

        public string GetCommandLineArguments()
        {
            // Cuts "cmd.exe" rather than "cmd.exe /c", so the "/c" switch stays in the arguments.
            return commandLineStartingWithCmdexe.Substring(CmdExe.Length).TrimStart();
        }

        public string GetCommandLineForLogging()
        {
            // CanLogCommandLine set to false wins over any replacement text; otherwise a set
            // replacement is logged instead of the real command line.
            if (!commandLineProcessStarterOptions.CanLogCommandLine)
            {
                return string.Empty;
            }

            return commandLineProcessStarterOptions.CommandLineStartingWithCmdexe_ForLogging ?? commandLineStartingWithCmdexe;
        }
    }

    /// <summary>
    /// Reserves a GUID-named temp path with the given extension and deletes that file on Dispose,
    /// or in the finalizer if Dispose was never called.
    /// </summary>
    internal class TemporaryFileWithAutoDelete : IDisposable
    {
        private readonly string extension;
        private bool disposedValue;

        public TemporaryFileWithAutoDelete(string extension)
        {
            // Needs a dot plus at least one more character: ".bat" passes, while "." and "bat"
            // throw.
            if( extension == null || extension.Length < 2 || !extension.StartsWith(".") )
            {
                throw new ArgumentException($"Extension must start with '.'. Given extension '{extension}'.", nameof(extension));
            }
            this.extension = extension;
            // Only the path is made here; the file exists once the caller writes to it.
            FilePath = new TempFilePath().CreateTempFilePath(extension);

        }

        ~TemporaryFileWithAutoDelete()
        {
            Dispose(false);
        }

        public string FilePath { get; }

        private void DeleteFile()
        {
            // A missing file is fine, so disposing before anything was written deletes nothing.
            if (FilePath != null && File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes the delete attempt happen at most once per instance.
            if (!disposedValue)
            {
                // Delete failures, such as the file still being open, are swallowed so neither
                // Dispose nor the finalizer throws.
                try
                {
                    DeleteFile();
                }
                catch
                {
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The delete has been attempted, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }
    }

    internal class TempFilePath
    {
        /// <param name="extension">Beginning with the dot, e.g. ".exe"</param>
        public string CreateTempFilePath(string extension)
        {
            // A new GUID on each call gives a fresh name each time, e.g. ".bat" yields <temp
            // dir>\<guid>.bat.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }
    }

    /// <summary>
    /// Defaults: command line logged, streams redirected, no echo, and no success statuses beyond
    /// 0.
    /// </summary>
    public class CommandLineProcessStarterOptions 
    {
        /// <summary>
        /// When set, logged in place of the real command line.
        /// </summary>
        public string CommandLineStartingWithCmdexe_ForLogging;
        public bool CanLogCommandLine = true;

        public List<int> AdditionalSuccessExitStatuses = new List<int>();

        public bool RedirectStandardStreams = true;
        public bool WhenRedirectingStandardStreams_AlsoWriteToPreviousStandardStreams = false;

        public Action<ProcessStartInfo> Callback_OverwriteMembersOfProcessStartInfo;
    }

    /// <summary>
    /// Filled by WaitForProcess; the output strings are the full buffered text, and they are empty
    /// when redirection was off.
    /// </summary>
    public class ResultOfWaitForProcess
    {
        public int ExitStatus;

        public string StandardOutput;

        public string StandardError;
    }

    public class ExecutableOfThisProcess
    {
        public string GetFullPathOfExecutableOfThisProcess()
        {
            // Under Mono the process's main module is the runtime, not the program it runs; the
            // entry assembly is the program wherever there is one.
            return System.Reflection.Assembly.GetEntryAssembly()?.Location ?? System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
        }

        public string GetDirectoryOfExecutableOfThisProcess()
        {
            // E.g. "C:\app\tool.exe" gives "C:\app\".
            return new DirectoryNameWithEndingSeparator().Path_GetDirectoryNameWithEndingSeparator(GetFullPathOfExecutableOfThisProcess());
        }
    }

    public class DirectoryNameWithEndingSeparator
    {
        public string Path_GetDirectoryNameWithEndingSeparator(string path)
        {
            return Path.GetDirectoryName(path) + Path.DirectorySeparatorChar;
        }

        public string DirectoryName_EnsureHasEndingSeparator(string directory)
        {
            // A directory that already ends with DirectorySeparatorChar is returned as is, so
            // applying this twice still adds only one separator.
            if (directory.EndsWith($"{System.IO.Path.DirectorySeparatorChar}"))
                return directory;

            return directory + Path.DirectorySeparatorChar;
        }
    }
}
