using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BrandingNS;
using Logging.Api;
using Logging.Settings;
using Logging.Shared;
using Troubleshooter.Product;
using Xunit;

namespace Security.Tests
{
    public class TroubleshooterTests
    {
        [Fact]
        public void VerboseLoggingIsEnabledForDaysAndRestartsOnlyOnALevelChange()
        {
            // Starting from Information means the first Enable changes the level.
            new LoggerSettingsStore().Save(new LoggerSettings { Level = LogLevel.Information });

            var enabler = new VerboseLogEnabler();
            enabler.Enable(3, false);
            Assert.True(enabler.ProcessesWereRestarted);
            var settings = new LoggerSettingsStore().Load();
            Assert.Equal(LogLevel.Debug, settings.Level);
            // The switch-off date is three days ahead in UTC, with a minute of tolerance for the
            // run.
            Assert.InRange(settings.Troubleshooter_DisableVerboseLogDate.ToUniversalTime(), DateTime.UtcNow.AddDays(3).AddMinutes(-1), DateTime.UtcNow.AddDays(3));

            enabler.Enable(3, false);
            // Enabling at the level already set does not restart anything.
            Assert.False(enabler.ProcessesWereRestarted);

            // A level that can't be written still starts the stopped product again.
            new LoggerSettingsStore().Save(new LoggerSettings { Level = LogLevel.Information });
            var settingsFilePath = Path.Combine(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR_Config), "loggersettings.xml");
            File.Delete(settingsFilePath);
            // A directory in place of the settings file makes the save throw.
            Directory.CreateDirectory(settingsFilePath);
            var logFilePath = Path.Combine(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR_DebugLogs), Process.GetCurrentProcess().ProcessName + ".log");
            var lengthBefore = File.Exists(logFilePath) ? new FileInfo(logFilePath).Length : 0;
            try
            {
                Assert.ThrowsAny<Exception>(() => enabler.Enable(3, false));
            }
            finally
            {
                // The directory is removed even if the assert fails, so later tests can save
                // settings again.
                Directory.Delete(settingsFilePath);
            }
            // The enabler runs in this process, so its message is in this process's own log.
            Assert.Contains("Could not start the service 'poeopmanager'", File.ReadAllText(logFilePath).Substring((int)lengthBefore));
        }

        [Fact]
        public void TheTimedSwitchDisablesVerboseLoggingOnlyOnceItsTimeIsUp()
        {
            var program = new Troubleshooter.Program();
            // The arguments begin with the program and module names, followed by the two switches.
            var timedDisable = new[] { "poec.exe", "Troubleshooter", "--DisableVerboseLog", "--IfTimeIntervalHasPassed" };

            // The date is still ahead, so the level must stay at Debug.
            new LoggerSettingsStore().Save(new LoggerSettings { Level = LogLevel.Debug, Troubleshooter_DisableVerboseLogDate = DateTime.UtcNow.AddHours(1) });
            program.Run(timedDisable);
            Assert.Equal(LogLevel.Debug, new LoggerSettingsStore().Load().Level);

            new LoggerSettingsStore().Save(new LoggerSettings { Level = LogLevel.Debug, Troubleshooter_DisableVerboseLogDate = DateTime.UtcNow.AddHours(-1) });
            program.Run(timedDisable);
            var settings = new LoggerSettingsStore().Load();
            // Once the date has passed, the level goes back to Information and the date is cleared
            // to MinValue.
            Assert.Equal(LogLevel.Information, settings.Level);
            Assert.Equal(DateTime.MinValue, settings.Troubleshooter_DisableVerboseLogDate);

            // With no date set, the timed switch leaves the level alone.
            new LoggerSettingsStore().Save(new LoggerSettings { Level = LogLevel.Debug });
            program.Run(timedDisable);
            Assert.Equal(LogLevel.Debug, new LoggerSettingsStore().Load().Level);
            // Default settings are restored for the tests that follow.
            new LoggerSettingsStore().Save(new LoggerSettings());
        }

        [Fact]
        public void WithoutASwitchTheReportIsWritten()
        {
            var infoDirectoryPath = Path.Combine(new DirectoryOfThisModule().GetDirectoryOfThisModule(), "TroubleshooterReport", "Info");
            // An earlier report is removed so the asserts see only this run's files.
            if (Directory.Exists(infoDirectoryPath))
            {
                Directory.Delete(infoDirectoryPath, true);
            }

            new LoggerSettingsStore().Save(new LoggerSettings());
            Assert.Equal(0, PoecTests.RunPoec("Troubleshooter").ExitCode);

            Assert.Contains("loggersettings.xml; ", File.ReadAllText(Path.Combine(infoDirectoryPath, "filelist.txt")));
            Assert.Contains("[System Summary]", File.ReadAllText(Path.Combine(infoDirectoryPath, "msinfo32.txt")));
        }

        [Fact]
        public void FileListLinesGiveSizesAndTheVersionsOfPrograms()
        {
            var dllPath = typeof(VerboseLogEnabler).Assembly.Location;
            var textPath = Path.GetTempFileName();
            File.WriteAllText(textPath, "four");

            // A program line reads "path; size B; version".
            Assert.Equal($"{dllPath}; {new FileInfo(dllPath).Length} B; {new VersionOfProduct().GetVersionOfProduct()}{Environment.NewLine}", new TextLineFromFilePathComputer().GetTextLine(dllPath));
            // Other files get no version.
            Assert.Equal($"{textPath}; 4 B{Environment.NewLine}", new TextLineFromFilePathComputer().GetTextLine(textPath));
            File.Delete(textPath);
            // A missing file gives its path alone.
            Assert.Equal(textPath + Environment.NewLine, new TextLineFromFilePathComputer().GetTextLine(textPath));

            Assert.True("poeopmanager service".ContainsMultiple(new List<string> { "quadavia", "poeopmanager" }));
            // Matching is case-sensitive, and an empty list never matches.
            Assert.False("Poeopmanager".ContainsMultiple(new List<string> { "poeopmanager" }));
            Assert.False("anything".ContainsMultiple(new List<string>()));
        }
    }
}
