using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Logging.Shared;

namespace Security.Tests
{
    /// <summary>
    /// Runs the vendor server stand-in on a free port of 127.0.0.1 and points the override ini at
    /// it, the way the README shows.
    /// </summary>
    public sealed class VendorServerFixture : IDisposable
    {
        public const string Token = "test-client-token";

        private readonly Process process;

        public VendorServerFixture()
        {
            // Port 0 makes the system pick a free port. The listener is stopped so the server can
            // bind it, though another process could take it in between.
            var freePortFinder = new TcpListener(IPAddress.Loopback, 0);
            freePortFinder.Start();
            Port = ((IPEndPoint)freePortFinder.LocalEndpoint).Port;
            freePortFinder.Stop();

            // A fresh log per fixture keeps the request lines of parallel fixtures apart.
            LogFilePath = Path.Combine(Path.GetTempPath(), "VendorServer-" + Guid.NewGuid() + ".log");
            // From stubs/VendorServer/bin/, as the README starts it; this folder is tests/Security.Tests/bin/Debug/.
            var serverPath = Path.GetFullPath(Path.Combine(new DirectoryOfThisModule().GetDirectoryOfThisModule(), "..", "..", "..", "..", "stubs", "VendorServer", "bin", "VendorServer.exe"));
            var startInfo = new ProcessStartInfo("mono", $"\"{serverPath}\" {Port} \"{LogFilePath}\"") { UseShellExecute = false, RedirectStandardOutput = true };
            process = Process.Start(startInfo);
            // Waiting for the first line keeps tests from running before the server listens; null
            // means it exited.
            var firstLine = process.StandardOutput.ReadLine();
            if (firstLine == null || !firstLine.StartsWith("VendorServer listening"))
            {
                throw new InvalidOperationException("The vendor server stand-in did not start: " + firstLine);
            }
        }

        public int Port { get; }

        public string LogFilePath { get; }

        /// <summary>
        /// The trailing slash is kept so relative API paths append to it.
        /// </summary>
        public string BaseUri => $"http://127.0.0.1:{Port}/api/v1/phishalert/";

        public void WriteOverrideIni(params string[] moreLines)
        {
            // Extra lines come after the three defaults.
            var lines = new[] { "NonAutoupdate_BaseUri=" + BaseUri, $"Autoupdate_BaseUri=http://127.0.0.1:{Port}", "Autoupdate_Token=" + Token };
            OverrideIni.Write(lines.Concat(moreLines).ToArray());
        }

        public string ReadLog()
        {
            // FileShare.ReadWrite is needed because the server still has the log open for writing.
            using (var reader = new StreamReader(new FileStream(LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            process.Kill();
            // The log can only be deleted after the server has exited.
            process.WaitForExit();
            File.Delete(LogFilePath);
            // Deleting the ini keeps later tests off a server that no longer runs.
            OverrideIni.Delete();
        }
    }
}
