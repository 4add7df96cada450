using System;
using System.Reflection;
using Logging.Api;
using Logging.Settings;

namespace Troubleshooter.Product
{
    /// <summary>
    /// Sets the level that the product's file loggers write from, and until when verbose logging
    /// stays on, in loggersettings.xml (Logging's LoggerSettingsStore).
    /// </summary>
    internal class LogLevelSetter_InFileLoggerConfigXml
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Clears the end date: a level set without one stays until it is set again.
        /// </summary>
        public void SetLogLevel(LogLevel logLevel)
        {
            Save(logLevel, DateTime.MinValue);
        }

        /// <summary>
        /// The level lasts daysToKeep days from now; OpManager's daily check then sets it back.
        /// </summary>
        public void SetLogLevel(LogLevel logLevel, int daysToKeep)
        {
            Save(logLevel, DateTime.UtcNow.AddDays(daysToKeep));
        }

        /// <summary>
        /// Running processes read the level only when their loggers start, so only a change of the
        /// level needs them restarted; the end date is read by the Troubleshooter alone.
        /// </summary>
        public bool DoesSettingLogLevel_RequireProcessesRestart(LogLevel logLevel)
        {
            return new LoggerSettingsStore().Load().Level != logLevel;
        }

        public bool DoesSettingLogLevel_RequireProcessesRestart(LogLevel logLevel, int daysToKeep)
        {
            return DoesSettingLogLevel_RequireProcessesRestart(logLevel);
        }

        /// <returns>UTC; DateTime.MinValue when unset.</returns>
        public DateTime GetTroubleshooter_DisableVerboseLogDate()
        {
            var date = new LoggerSettingsStore().Load().Troubleshooter_DisableVerboseLogDate;
            return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date;
        }

        private void Save(LogLevel logLevel, DateTime disableVerboseLogDate)
        {
            Logger.Debug($">> {logLevel} '{disableVerboseLogDate:o}'");

            new LoggerSettingsStore().Save(new LoggerSettings { Level = logLevel, Troubleshooter_DisableVerboseLogDate = disableVerboseLogDate });

            Logger.Debug("<<");
        }
    }
}
