using System;
using System.Globalization;
using System.IO;
using Logging.Api;

namespace Logging.Backend
{
    internal static class LogLineFormatter
    {
        /// <summary>
        /// One line per call: local time with milliseconds, level, source file, line and member, the
        /// text, then the exception with its stack trace (which may span lines).
        /// </summary>
        public static string DefaultFormat(LogLevel logLevel, string text, Exception exception, int callerLineNumber, string callerMemberName, string callerFilePath)
        {
            // The caller's path is the build machine's; only its file name says where the line comes from.
            var fileName = Path.GetFileName((callerFilePath ?? string.Empty).Replace('\\', '/'));

            var logLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
                + " [" + logLevel + "] "
                + fileName + ":" + callerLineNumber + " " + callerMemberName + " " + text;

            if (exception != null)
            {
                logLine += " " + exception;
            }

            return logLine;
        }
    }
}
