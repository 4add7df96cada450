using System;
using System.Diagnostics;
using System.IO;
using BrandingNS;
using Configuration.Store;
using Logging.Shared;
using SelraNor.NonAutoupdate;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The add-in's report, run in the stand-in Outlook as a user runs it after an install.
    /// </summary>
    public class OutlookHostTests : IClassFixture<VendorServerFixture>
    {
        /// <summary>
        /// The same key is written as the license file and sent with the initialization call, so
        /// both name one customer.
        /// </summary>
        private const string Key = "0123456789abcdef0123456789abcdefUS";

        /// <summary>
        /// Only the X-PHISH-CRID header marks this mail as simulated; the other tests rename it to
        /// turn the same text into a real phishing mail.
        /// </summary>
        private const string Mail = "Received: from mail.sim.example by mx.customer.example; Mon, 14 Dec 2026 09:12:03 +0000\r\n"
            + "From: \"IT Support\" <it@sim.example>\r\nTo: <user@customer.example>\r\nSubject: Your mailbox is full\r\n"
            + "X-PHISH-CRID: a7c3e9f1-2b4d-4e6a-8c10-5d7f9b1e3a20\r\nMIME-Version: 1.0\r\nContent-Type: text/plain\r\n\r\nClick here.\r\n";

        private readonly VendorServerFixture vendorServer;
        private readonly Configuration.Structs.PabInitializeJsonStruct settings;

        public OutlookHostTests(VendorServerFixture vendorServer)
        {
            this.vendorServer = vendorServer;
            vendorServer.WriteOverrideIni();
            new StoreInDataDir(ProductPathSymbolicName.DATADIR_licenseDOTtxt).WriteString(Key);
            // The settings are kept so tests can compare the host's output with the report message
            // the server sent.
            settings = (Configuration.Structs.PabInitializeJsonStruct)new ApiAccess().ApiCall(ApiAccess.ApiType.AddinInitialized, Key).Data;
            new PhishAlertSettingStore().Write(new Configuration.Structs.PhishAlertSetting(settings));
        }

        [Fact]
        public void AReportedSimulatedPhishingMailGoesToDeletedItems()
        {
            var output = RunHostAndReport(Mail, out var dataDirectoryPath, out var mailFileName);

            Assert.Contains("Congratulations!", output);
            Assert.Contains("/outlook_exe/report_simulated", vendorServer.ReadLog());
            Assert.True(File.Exists(Path.Combine(dataDirectoryPath, "DeletedItems", mailFileName)));
            // A simulated mail is only reported, never forwarded, so nothing waits in the Outbox.
            Assert.Empty(Directory.GetFiles(Path.Combine(dataDirectoryPath, "Outbox")));
            Directory.Delete(dataDirectoryPath, true);
        }

        [Fact]
        public void AReportedRealPhishingMailIsForwardedAndGoesToDeletedItems()
        {
            var output = RunHostAndReport(Mail.Replace("X-PHISH-CRID", "X-Other"), out var dataDirectoryPath, out var mailFileName);

            Assert.Contains(settings.message_report_non_pst, output);
            Assert.DoesNotContain("could not be sent", output);
            // The forwarded report carries the original mail as an attachment with this fixed
            // name.
            Assert.Contains("Attachments: phish_alert_iocp_v2.1.0.eml, ", output);
            Assert.Single(Directory.GetFiles(Path.Combine(dataDirectoryPath, "Outbox")));
            Assert.True(File.Exists(Path.Combine(dataDirectoryPath, "DeletedItems", mailFileName)));
            Directory.Delete(dataDirectoryPath, true);
        }

        [Fact]
        public void AMailThatCanNotBeReportedStaysInTheInbox()
        {
            OverrideIni.Write("NonAutoupdate_BaseUri=http://127.0.0.1:1/api/v1/phishalert/");

            RunHostAndReport(Mail.Replace("X-PHISH-CRID", "X-Other"), out var dataDirectoryPath, out var mailFileName);

            Assert.False(File.Exists(Path.Combine(dataDirectoryPath, "DeletedItems", mailFileName)));
            Assert.Empty(Directory.GetFiles(Path.Combine(dataDirectoryPath, "Outbox")));
            Directory.Delete(dataDirectoryPath, true);
        }

        /// <summary>Runs the stand-in Outlook on the mail, answering Report; returns what it printed.</summary>
        private static string RunHostAndReport(string mail, out string dataDirectoryPath, out string mailFileName)
        {
            // Fresh GUID names keep runs apart. The mail file name is what the host uses under
            // DeletedItems.
            dataDirectoryPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var mailFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".eml");
            mailFileName = Path.GetFileName(mailFilePath);
            File.WriteAllText(mailFilePath, mail);
            var startInfo = new ProcessStartInfo("mono", $"\"{new DirectoryOfThisModule().GetDirectoryOfThisModule()}OutlookHost.exe\" \"{mailFilePath}\" explorer --data \"{dataDirectoryPath}\" --answer report") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(startInfo))
            {
                // Standard output is read to its end before WaitForExit, so a full pipe cannot
                // block the host.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The mail file is removed before the exit code is asserted, so a failing run does
                // not leave it behind.
                File.Delete(mailFilePath);

                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }
    }
}
