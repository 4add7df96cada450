using System;
using Logging.Api;

namespace Logging.Settings
{
    /// <summary>
    /// What loggersettings.xml keeps: the lowest level written, and until when the Troubleshooter
    /// keeps verbose logging on (UTC; DateTime.MinValue when unset).
    /// </summary>
    public class LoggerSettings
    {
        public LogLevel Level { get; set; } = LogLevel.Information;

        public DateTime Troubleshooter_DisableVerboseLogDate { get; set; } = DateTime.MinValue;
    }
}
