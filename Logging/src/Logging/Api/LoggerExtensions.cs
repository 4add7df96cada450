using System;
using System.Runtime.CompilerServices;

namespace Logging.Api
{
    /// <summary>
    /// The caller attributes are filled in here and passed on, so the log line names the caller and
    /// not this class.
    /// </summary>
    public static class LoggerExtensions
    {
        /// <summary>
        /// Callers pass only the text. The compiler fills the caller arguments at each call site,
        /// and a number passed by hand would become the line number.
        /// </summary>
        public static void Debug(this ILogger logger, string text, [CallerLineNumber] int callerLineNumber = 0,
            [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "")
        {
            logger.Log(LogLevel.Debug, text, null, callerLineNumber, callerMemberName, callerFilePath);
        }

        public static void Information(this ILogger logger, string text, [CallerLineNumber] int callerLineNumber = 0,
            [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "")
        {
            logger.Log(LogLevel.Information, text, null, callerLineNumber, callerMemberName, callerFilePath);
        }

        public static void Warning(this ILogger logger, string text, [CallerLineNumber] int callerLineNumber = 0,
            [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "")
        {
            logger.Log(LogLevel.Warning, text, null, callerLineNumber, callerMemberName, callerFilePath);
        }

        public static void Error(this ILogger logger, string text, [CallerLineNumber] int callerLineNumber = 0,
            [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "")
        {
            logger.Log(LogLevel.Error, text, null, callerLineNumber, callerMemberName, callerFilePath);
        }

        /// <summary>
        /// The exception sits before the caller arguments, so Error(text, ex) binds here and not to
        /// the text-only overload.
        /// </summary>
        public static void Error(this ILogger logger, string text, Exception exception, [CallerLineNumber] int callerLineNumber = 0,
            [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "")
        {
            logger.Log(LogLevel.Error, text, exception, callerLineNumber, callerMemberName, callerFilePath);
        }

        /// <summary>
        /// For when the exception says all; the text is empty.
        /// </summary>
        public static void Error(this ILogger logger, Exception exception, [CallerLineNumber] int callerLineNumber = 0,
            [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "")
        {
            logger.Log(LogLevel.Error, string.Empty, exception, callerLineNumber, callerMemberName, callerFilePath);
        }
    }
}
