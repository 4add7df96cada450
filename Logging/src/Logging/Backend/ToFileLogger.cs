/*
 * Appends formatted log lines to a file that rotates by size. When a level above Debug applies, it
 * holds back lower-level lines in a bounded queue and writes them out once a Warning or Error
 * arrives. The minimum level is fixed in the constructor from the file location, a release flag
 * and the stored logger settings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Logging.Api;
using Logging.Misc;
using Logging.Settings;

namespace Logging.Backend
{
    public class ToFileLogger : ILogger
    {
        /// <summary>
        /// The lock is static, so every instance shares it, including instances that write to
        /// different files.
        /// </summary>
        private static readonly object ThreadSafeLock = new object();

        private readonly string filePath;

        private readonly SafeTextFileAppenderWithRotation safeTextFileAppenderWithRotation;

        private readonly LogLevel minimumAllowedLoggingLevel;

        private readonly Queue<string> notWrittenLogLines = new Queue<string>();

        private string logLine;

        public ToFileLogger(string filePath)
        {
            this.filePath = filePath;

            // The rotation limit is 5 * 1024 * 1024 = 5,242,880 bytes.
            safeTextFileAppenderWithRotation = new SafeTextFileAppenderWithRotation(this.filePath, 5 * 1024 * 1024, true);

            // Files outside the common application data folder always log at Debug, as do
            // non-public-release builds below; only otherwise is LoggerSettingsStore read.
            if (!filePath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)))
            {
                minimumAllowedLoggingLevel = LogLevel.Debug;
                return;
            }

            if (!new ProductDebug().GetIsInstallerPublicRelease())
            {
                minimumAllowedLoggingLevel = LogLevel.Debug;
                return;
            }

            minimumAllowedLoggingLevel = new LoggerSettingsStore().Load().Level;
        }

        public void Log(LogLevel logLevel, string text, Exception exception = null, [CallerLineNumber] int callerLineNumber = 0,
            [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "")
        {
            // Kept in a local, as another thread may set the field meanwhile.
            string logLine = this.logLine = LogLineFormatter.DefaultFormat(logLevel, text, exception, callerLineNumber, callerMemberName, callerFilePath);

            // At Debug nothing is filtered, so lines go straight to the appender without taking
            // the lock or touching the queue.
            if (minimumAllowedLoggingLevel == LogLevel.Debug)
            {
                WriteOneLogLine(logLine);
                return;
            }

            lock (ThreadSafeLock)
            {
                if (logLevel < minimumAllowedLoggingLevel)
                {
                    AddToNotWrittenLogLines(logLine);
                    return;
                }

                WriteOneLogLine(logLine);

                // Buffered lines follow the line just written, e.g. with minimum Information, two
                // queued Debug lines are appended as one block right after an Error line.
                if (logLevel >= LogLevel.Warning)
                {
                    WriteSkippedLogLines();
                }
            }
        }

        private void AddToNotWrittenLogLines(string logLine)
        {
            notWrittenLogLines.Enqueue(logLine);
            RotateNotWrittenLogLines();
        }

        private void RotateNotWrittenLogLines()
        {
            // Keeps only the newest 100 lines by dropping the oldest.
            while (notWrittenLogLines.Count > 100)
            {
                notWrittenLogLines.Dequeue();
            }
        }

        private void WriteSkippedLogLines()
        {
            var stringBuilder = new StringBuilder();

            var isFirst = true;

            foreach (var l in notWrittenLogLines)
            {
                if (!isFirst)
                {
                    stringBuilder.Append(Environment.NewLine);
                }

                stringBuilder.Append(l);
                isFirst = false;
            }

            // The lines are joined by newlines into one append, and WriteOneLogLine adds the final
            // newline.
            WriteOneLogLine(stringBuilder.ToString());
            notWrittenLogLines.Clear();
        }

        private void WriteOneLogLine(string logLine)
        {
            safeTextFileAppenderWithRotation.AppendAllText(logLine + Environment.NewLine);
        }

        internal string GetLastLogLine()
        {
            return logLine;
        }
    }
}
