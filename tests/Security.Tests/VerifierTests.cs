using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CertVerifier;
using Verifier;
using Xunit;

namespace Security.Tests
{
    public class VerifierTests
    {
        [Fact]
        public void TheTrustedListParsesIntoThumbprints()
        {
            // The list is a private constant, so it is read by reflection.
            var trustedCas = (string)typeof(DigitalSignatureVerifier).GetField("TRUSTED_CAS", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            var roots = CaParser.ParseString(trustedCas);

            // There is one root for each "SHA256 Fingerprint" entry.
            Assert.Equal(Regex.Matches(trustedCas, "SHA256 Fingerprint").Count, roots.Count);
            Assert.Equal("DigiCert TLS ECC P384 Root G5", roots[0].Name);
            // Thumbprints are upper-case hex: 20 bytes for SHA-1 give 40 characters, and 32 bytes
            // for SHA-256 give 64.
            Assert.All(roots, root => Assert.Matches("^[0-9A-F]{40}$", root.Sha1Thumbprint));
            Assert.All(roots, root => Assert.Matches("^[0-9A-F]{64}$", root.Sha256Thumbprint));
            // Empty input gives null, not an empty list.
            Assert.Null(CaParser.ParseString(string.Empty));
        }

        [Fact]
        public void AnHttpsCertificateIsJudgedByTheHostItNames()
        {
            var pfx = new MemoryStream();
            typeof(VerifierTests).Assembly.GetManifestResourceStream("Security.Tests.OtherHost.pfx").CopyTo(pfx);
            var certificate = new X509Certificate2(pfx.ToArray(), string.Empty);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var server = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = new SslStream(client.GetStream()))
                {
                    stream.AuthenticateAsServer(certificate);
                    // The request is read before the answer is written.
                    stream.Read(new byte[4096], 0, 4096);
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    stream.Write(answer, 0, answer.Length);
                }
            });

            // The validator reads the certificate that the last request to the URL saw.
            var url = new Uri($"https://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/");
            var request = (HttpWebRequest)WebRequest.Create(url);
            // This request accepts any certificate only so the handshake completes and the
            // validator has one to judge.
            request.ServerCertificateValidationCallback = delegate { return true; };
            using (request.GetResponse())
            {
            }
            // The exchange must be over before the certificate is judged.
            server.Wait();
            listener.Stop();

            // The validator judges on its own, even though the request above accepted the
            // certificate.
            Assert.True(new HttpsCertificateValidator().IsCertificateInvalid(url, false));
        }

        [Fact]
        public void AnUnsignedFileIsRefused()
        {
            // The test assembly carries no signature, so it must be refused.
            Assert.False(new DigitalSignatureVerifier().IsValid(typeof(VerifierTests).Assembly.Location));
        }
    }
}
