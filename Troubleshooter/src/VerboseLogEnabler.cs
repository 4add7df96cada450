/*
 * Switches the product's log level between Debug and Information in the file logger configuration.
 * Each switch first asks the setter whether the change needs a process restart. If it does, the
 * product processes are stopped, the new level is written, and the processes are started again in
 * a finally block. ProcessesWereRestarted reports whether the last Enable or Disable did this.
 * DisableIfTimeIntervalHasPassed reads the expiry date stored by Enable and reverts to Information
 * once that date is past.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DotNetExt.DateTime;
using Logging.Api;
using BrandingNS;

namespace Troubleshooter.Product
{
    [ExcludeFromCodeCoverage]
    internal class VerboseLogEnabler
    {
        public const bool ThisProductRequiresComputerReboot_InOrderToChangeLogLevel = false;

        /// <summary>
        /// Reset at the start of each switch, and set before processes are stopped, so it is true
        /// even when the write then fails.
        /// </summary>
        public bool ProcessesWereRestarted;

        public void Disable()
        {
            ProcessesWereRestarted = false;

            LogLevelSetter_InFileLoggerConfigXml logLevelSetter = new LogLevelSetter_InFileLoggerConfigXml();

            // The decision is made before anything is stopped, and the same value controls the
            // restart in the finally block.
            bool processesMustBeStopped_BeforeConfigChange = logLevelSetter.DoesSettingLogLevel_RequireProcessesRestart(LogLevel.Information);

            if (processesMustBeStopped_BeforeConfigChange)
            {
                ProcessesWereRestarted = true;

                new ProductProcesses().Stop();
            }

            // The processes are started again even when the write fails, so the product does not
            // stay down.
            try
            {
                new LogLevelSetter_InFileLoggerConfigXml().SetLogLevel(LogLevel.Information);
            }
            finally
            {
                if (processesMustBeStopped_BeforeConfigChange)
                {
                    new ProductProcesses().Start();
                }
            }
        }

        public void DisableIfTimeIntervalHasPassed()
        {
            DateTime untilWhenVerboseLogShouldBeEnabled = new LogLevelSetter_InFileLoggerConfigXml().GetTroubleshooter_DisableVerboseLogDate();
            // A date whose year the validator rejects is ignored, so no disable happens; the
            // comparison uses UtcNow, so the stored date is treated as UTC.
            if (YearValidator.IsValidYear(untilWhenVerboseLogShouldBeEnabled.Year))
            {
                if (untilWhenVerboseLogShouldBeEnabled < DateTime.UtcNow)
                {
                    Disable();
                }
            }
        }

        public void Enable(int daysToKeepVerboseLogEnabled, bool doNotRestart)
        {
            ProcessesWereRestarted = false;

            LogLevelSetter_InFileLoggerConfigXml logLevelSetter = new LogLevelSetter_InFileLoggerConfigXml();

            // The days count is passed to the check as well as the write, so the setter can judge
            // the full requested change.
            bool processesMustBeStopped_BeforeConfigChange = logLevelSetter.DoesSettingLogLevel_RequireProcessesRestart(LogLevel.Debug, daysToKeepVerboseLogEnabled);

            if (processesMustBeStopped_BeforeConfigChange)
            {
                ProcessesWereRestarted = true;

                new ProductProcesses().Stop();
            }

            try
            {
                new LogLevelSetter_InFileLoggerConfigXml().SetLogLevel(LogLevel.Debug, daysToKeepVerboseLogEnabled);
            }
            finally
            {
                //Start processes regardless of parameter passed by doNotRestart. The flag is meant to stop processes, not to not-start processes.
                if (processesMustBeStopped_BeforeConfigChange)
                {
                    new ProductProcesses().Start();
                }
            }
        }
    }
}
