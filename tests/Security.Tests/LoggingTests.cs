using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Logging.Api;
using Logging.Backend;
using Logging.OP;
using Logging.Settings;
using Xunit;

namespace Security.Tests
{
    public class ToFileLoggerTests : IDisposable
    {
        private readonly string directoryPath;

        private readonly string filePath;

        public ToFileLoggerTests()
        {
            // Only files under the common application data folder are filtered by level.
            directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Security.Tests-" + Guid.NewGuid());
            filePath = Path.Combine(directoryPath, "test.log");
            // The level is Information, so Debug lines fall below it.
            new LoggerSettingsStore().Save(new LoggerSettings { Level = LogLevel.Information });
        }

        public void Dispose()
        {
            Directory.Delete(directoryPath, true);
        }

        [Fact]
        public void LinesBelowTheLevelAreHeldUntilAWarningAndOnlyTheNewest100Kept()
        {
            var logger = new ToFileLogger(filePath);

            // The 150 Debug lines are held rather than written.
            for (var i = 1; i <= 150; i++)
            {
                logger.Debug("held " + i + ".");
            }
            logger.Information("written at once");
            Assert.DoesNotContain("held", File.ReadAllText(filePath));
            Assert.Contains("[Information]", File.ReadAllText(filePath));

            // The warning writes itself and then the held lines. Beyond 100 the oldest are
            // dropped, leaving 51 to 150 after the Information line and the warning.
            logger.Warning("trigger");
            var lines = File.ReadAllLines(filePath);
            Assert.Contains("trigger", lines[1]);
            var heldLines = lines.Skip(2).ToArray();
            Assert.Equal(100, heldLines.Length);
            Assert.EndsWith("held 51.", heldLines.First());
            Assert.EndsWith("held 150.", heldLines.Last());
        }

        [Fact]
        public void LinesLoggedFromTwoThreadsAreEachWrittenOnce()
        {
            var logger = new ToFileLogger(filePath);

            Parallel.For(0, 2, thread =>
            {
                for (var i = 0; i < 500; i++)
                {
                    logger.Information("line " + thread + "-" + i + ".");
                }
            });

            // Only the text from "line " on is compared, so each of the 2 × 500 lines must appear
            // once and whole.
            var texts = File.ReadAllLines(filePath).Select(line => line.Substring(line.LastIndexOf("line ", StringComparison.Ordinal))).ToArray();
            Assert.Equal(1000, texts.Length);
            Assert.Equal(1000, texts.Distinct().Count());
        }

        [Fact]
        public void TheFileIsRotatedPastFiveMebibytes()
        {
            var logger = new ToFileLogger(filePath);
            var oneMebibyte = new string('x', 1024 * 1024);

            // Six errors of 1 MiB pass the 5 MiB limit, so the file is moved to .old and a new one
            // started.
            for (var i = 0; i < 6; i++)
            {
                logger.Error(oneMebibyte);
            }

            Assert.True(File.Exists(filePath + ".old"));
            Assert.True(new FileInfo(filePath).Length < 5 * 1024 * 1024);
        }
    }

    public class StringForLoggingTests
    {
        [Fact]
        public void LicenseKeysAreMaskedInLogText()
        {
            var computer = new StringForLoggingComputer();

            // The first four characters stay and the other twelve become stars.
            Assert.Equal("key 0123************ sent", computer.GetStringForLogging("key 0123456789abcdef sent", "0123456789abcdef"));
            // A key of eight characters is masked entirely.
            Assert.Equal("********", computer.GetLicenseKeyOrTokenForLogging("01234567"));
            // A null key leaves the text as it is.
            Assert.Equal("no key", computer.GetStringForLogging("no key", null));
        }

        [Fact]
        public void ANullObjectGivesAText()
        {
            object nothing = null;
            // ToStringForLogging is an extension method, so it runs on a null reference.
            Assert.Equal("null", nothing.ToStringForLogging());
        }
    }
}
