using System;
using System.Reflection;
using System.Threading.Tasks;
using Common.DateTime;
using Common.WindowsRegistry;
using Microsoft.Win32;
using OpManager;
using Xunit;

namespace Security.Tests
{
    public class OpManagerTests : IClassFixture<VendorServerFixture>
    {
        private readonly VendorServerFixture vendorServer;

        public OpManagerTests(VendorServerFixture vendorServer)
        {
            this.vendorServer = vendorServer;
        }

        [Fact]
        public void TheUpdaterRunsAtMostOnceIn23Hours()
        {
            var rarelyRunUpdater = new RarelyRunUpdater();
            var registryValue = new RegistryValue(RegistryView.Default);
            const string keyName = @"Software\Classes\kb4rru.1\CLSID";
            const string valueName = "poe_4BFAE272-C8B7-43E0-8061-28C3D06DEB48_UpdateTimestamp";

            // An unreadable stamp allows a run.
            registryValue.Write(keyName, valueName, "not a time");
            Assert.True(rarelyRunUpdater.CanRunUpdater());
            // Twenty-two hours since the last run is too soon and twenty-three is enough. A stamp
            // in the future blocks a run, and a very old stamp allows one.
            rarelyRunUpdater.Write(DateTime.UtcNow.AddHours(-22));
            Assert.False(rarelyRunUpdater.CanRunUpdater());
            rarelyRunUpdater.Write(DateTime.UtcNow.AddHours(-23));
            Assert.True(rarelyRunUpdater.CanRunUpdater());
            rarelyRunUpdater.Write(DateTime.UtcNow.AddHours(5));
            Assert.False(rarelyRunUpdater.CanRunUpdater());
            rarelyRunUpdater.Write(new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            Assert.True(rarelyRunUpdater.CanRunUpdater());

            // Without an argument, Write stores the current UTC time as RFC 3339 text.
            rarelyRunUpdater.Write();
            Assert.True(new Rfc3339Iso8601DateTimeConversion().TryParse(registryValue.Read(keyName, valueName), out var written));
            Assert.InRange(written, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }

        [Fact]
        public async Task ThePluginThreadsEndWhenTheServiceStops()
        {
            var service = new Service1();
            service.StartPlugins();

            // OnStop is not public, so it is invoked through reflection on another task. Plugin
            // threads that keep it past 20 seconds fail the test.
            var stop = Task.Run(() => typeof(Service1).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null));

            Assert.Same(stop, await Task.WhenAny(stop, Task.Delay(TimeSpan.FromSeconds(20))));
        }

        [Fact]
        public void TheUpdaterSaysWhetherTheServerAnswered()
        {
            vendorServer.WriteOverrideIni();
            Assert.Equal(0, PoecTests.RunPoec("Updater").ExitCode);
            // The updater posts to the server named in the override INI.
            Assert.Contains("POST /v1/updates", vendorServer.ReadLog());

            // Port 1 on the loopback address cannot be reached, so the updater exits with 1.
            OverrideIni.Write("Autoupdate_BaseUri=http://127.0.0.1:1");
            Assert.Equal(1, PoecTests.RunPoec("Updater").ExitCode);
        }
    }
}
