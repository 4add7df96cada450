using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Configuration.Structs;
using SelraNor.Autoupdate;
using SelraNor.NonAutoupdate;
using Xunit;

namespace Security.Tests
{
    public class ApiAccessTests : IClassFixture<VendorServerFixture>
    {
        /// <summary>
        /// Thirty-four characters, the length ApiCall demands; the 32-character key in
        /// AKeyWithoutInstanceIsRefusedWithoutAsking is refused before any request goes out.
        /// </summary>
        private const string Key = "0123456789abcdef0123456789abcdefUS";

        /// <summary>
        /// Must be one of the campaign crids the fixture hands the vendor server, or
        /// ReportSimulated gets 404.
        /// </summary>
        private const string KnownCrid = "a7c3e9f1-2b4d-4e6a-8c10-5d7f9b1e3a20";

        private readonly VendorServerFixture vendorServer;

        public ApiAccessTests(VendorServerFixture vendorServer)
        {
            this.vendorServer = vendorServer;
            // xUnit builds a new instance for every test, so this runs before each of them.
            vendorServer.WriteOverrideIni();
        }

        private static WebResult Call(ApiAccess.ApiType apiType, string name = null, string value = null)
        {
            var parameters = name == null ? null : new Dictionary<string, object> { { name, value } };
            return new ApiAccess().ApiCall(apiType, Key, parameters);
        }

        [Fact]
        public void TheLicenceCheckIsRefusedWithTheServersMessage()
        {
            var result = Call(ApiAccess.ApiType.AddinInstalled);

            Assert.True(result.IsError);
            Assert.Equal("The license key is not valid.", result.Message);
            // Status carries the name of the HTTP status code, here 401.
            Assert.Equal("Unauthorized", result.Status);
            // The trailing space pins the logged path to end at the call name.
            Assert.Contains("POST /api/v1/phishalert/addin_installed ", vendorServer.ReadLog());
            Assert.Contains("auth_token=" + Key, vendorServer.ReadLog());
        }

        [Fact]
        public void SettingsAndForwardInfoAreDecoded()
        {
            var initialized = Call(ApiAccess.ApiType.AddinInitialized);
            Assert.False(initialized.IsError);
            var settings = Assert.IsType<PabInitializeJsonStruct>(initialized.Data);
            // The server builds the icon URL from the address the request reached, so it carries
            // the fixture's port.
            Assert.Equal($"http://127.0.0.1:{vendorServer.Port}/icons/icon16.png", settings.icon16);
            Assert.Equal("Report complete", settings.PABLocalizedTerms.PABv2.FooterNotifications.Complete);

            var forwardInfo = Assert.IsType<ReportNonSimulated_ForwardInfo>(Call(ApiAccess.ApiType.ReportNonSimulated, "sender_email", "user@customer.example").Data);
            Assert.Equal(new[] { "phishalert@reports-us.example", "security-team@customer.example" }, forwardInfo.Emails);
            Assert.Equal("[Phish Alert] ", forwardInfo.SubjectPrefix);

            Assert.False(Call(ApiAccess.ApiType.AddinUninstalled).IsError);
        }

        [Fact]
        public void CampaignReportsAreAcceptedOnlyForKnownIds()
        {
            Assert.False(Call(ApiAccess.ApiType.ReportSimulated, "crid", KnownCrid).IsError);

            // The tnid goes to report_non_phishing, and "unknown" is not among the tnids it
            // accepts.
            var unknown = Call(ApiAccess.ApiType.ReportTrainingVideosEmail, "tnid", "unknown");
            Assert.True(unknown.IsError);
            Assert.Equal("Unknown tnid.", unknown.Message);
            Assert.Equal("NotFound", unknown.Status);
        }

        [Fact]
        public void AKeyWithoutInstanceIsRefusedWithoutAsking()
        {
            var result = new ApiAccess().ApiCall(ApiAccess.ApiType.AddinInstalled, new string('k', 32));

            Assert.True(result.IsError);
            Assert.Equal("The license key is not 34 characters long.", result.Message);
            // The key never reaching the server log shows that no request was made.
            Assert.DoesNotContain(new string('k', 32), vendorServer.ReadLog());
        }

        /// <summary>
        /// Mono names no endpoint in a refused connection's text and never proxies 127.0.0.1, so
        /// the rule that sends a call directly after a proxy error is checked on the text that
        /// .NET Framework gives.
        /// </summary>
        [Fact]
        public void OnlyAFailureNamingTheProxyPortIsAProxyError()
        {
            var proxy = new ProxyServerSetting { Enabled = true, ServerNameOrAddress = "proxy.example", TcpPort = 3128 };
            // The named address is not proxy.example, so only port 3128 ties this failure to the
            // proxy.
            var refusedByProxy = new HttpRequestException("An error occurred while sending the request.", new WebException("Unable to connect to the remote server 10.0.0.8:3128"));
            var converter = new ExceptionToIsProxyErrorConverter();

            Assert.True(converter.IsProxyError(refusedByProxy, proxy));
            Assert.False(converter.IsProxyError(new HttpRequestException("The remote name could not be resolved: 'vendor.example'"), proxy));
            // Without a proxy setting, no failure counts as a proxy error.
            Assert.False(converter.IsProxyError(refusedByProxy, null));
        }

        [Fact]
        public void TheUpdateServerNamesTheNewerRelease()
        {
            var result = new AutoupdateServerAccess().ApiCall();

            Assert.False(result.IsError);
            var package = Assert.Single(Assert.IsType<UpdateReply>(result.Data).available_packages);
            Assert.Equal("2.2.0", package.semver);
            Assert.Equal("release", package.channel);
            Assert.Contains("POST /v1/updates", vendorServer.ReadLog());

            // The beta channel gets a newer release than release.
            vendorServer.WriteOverrideIni("Autoupdate_Channel=beta");
            Assert.Equal("2.3.0", Assert.Single(((UpdateReply)new AutoupdateServerAccess().ApiCall().Data).available_packages).semver);
        }

        [Fact]
        public void TheIniCanHandTheUpdateAnswerWithoutAsking()
        {
            // The base URI points away from the fixture, so the answer can only come from the
            // ini's JSON.
            OverrideIni.Write("Autoupdate_BaseUri=http://127.0.0.1:1", "Autoupdate_ResponseJson={\"available_packages\":[{\"name\":\"p\",\"semver\":\"9.0.0\",\"channel\":\"release\"}]}");

            var result = new AutoupdateServerAccess().ApiCall();

            Assert.False(result.IsError);
            Assert.Equal("9.0.0", Assert.Single(((UpdateReply)result.Data).available_packages).semver);
        }
    }
}
