/*
 * Implements ILogger by ignoring every call, so nothing is formatted, stored or written.
 */
using System;
using System.Runtime.CompilerServices;
using Logging.Api;

namespace Logging.Backend
{
    public class NullLogger : ILogger
    {
        public void Log(LogLevel logLevel, string text, Exception exception = null, [CallerLineNumber] int callerLineNumber = 0,
            [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "")
        {
        }
    }
}
