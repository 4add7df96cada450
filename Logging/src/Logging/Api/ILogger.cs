/*
 * Callers pass only the level, the text and an optional exception; the compiler fills in the
 * caller's line, member and file.
 */
using System;
using System.Runtime.CompilerServices;

namespace Logging.Api
{
    public interface ILogger
    {
        void Log(LogLevel logLevel, string text, Exception exception = null, [CallerLineNumber] int callerLineNumber = 0,
            [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "");
    }
}
