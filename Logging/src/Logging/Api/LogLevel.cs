/*
 * Values rise with severity, and ToFileLogger compares them numerically when filtering.
 */
namespace Logging.Api
{
    public enum LogLevel
    {
        Debug = 1,
        Information = 2,
        Warning = 3,
        Error = 4
    }
}
