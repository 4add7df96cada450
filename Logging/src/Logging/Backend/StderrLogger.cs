/*
 * Formats each entry with LogLineFormatter.DefaultFormat, writes it to standard error and
 * remembers the latest formatted line for GetLastLogLine.
 */
using System;
using System.Runtime.CompilerServices;
using Logging.Api;

namespace Logging.Backend
{
    internal class StderrLogger : ILogger
    {
        private string logLine;

        public void Log(LogLevel logLevel, string text, Exception exception = null, [CallerLineNumber] int callerLineNumber = 0,
            [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "")
        {
            // Kept in a local, as another thread may set the field meanwhile.
            string logLine = this.logLine = LogLineFormatter.DefaultFormat(logLevel, text, exception, callerLineNumber, callerMemberName, callerFilePath);
            Console.Error.WriteLine(logLine);
        }

        /// <summary>
        /// Returns null until the first Log call; with concurrent callers it is whichever line was
        /// stored last.
        /// </summary>
        internal string GetLastLogLine()
        {
            return logLine;
        }
    }
}
