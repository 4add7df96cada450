using System.Reflection;
using System.Text.RegularExpressions;
using Verifier;
using Xunit;

namespace Security.Tests
{
    public class VerifierTests
    {
        [Fact]
        public void TheTrustedListParsesIntoThumbprints()
        {
            var trustedCas = (string)typeof(DigitalSignatureVerifier).GetField("TRUSTED_CAS", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            var roots = CaParser.ParseString(trustedCas);

            Assert.Equal(Regex.Matches(trustedCas, "SHA256 Fingerprint").Count, roots.Count);
            Assert.Equal("DigiCert TLS ECC P384 Root G5", roots[0].Name);
            Assert.All(roots, root => Assert.Matches("^[0-9A-F]{40}$", root.Sha1Thumbprint));
            Assert.All(roots, root => Assert.Matches("^[0-9A-F]{64}$", root.Sha256Thumbprint));
            Assert.Null(CaParser.ParseString(string.Empty));
        }

        [Fact]
        public void AnUnsignedFileIsRefused()
        {
            Assert.False(new DigitalSignatureVerifier().IsValid(typeof(VerifierTests).Assembly.Location));
        }
    }
}
