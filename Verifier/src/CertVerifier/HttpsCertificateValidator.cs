using Logging.Api;
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace CertVerifier
{
    public class HttpsCertificateValidator
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns true only when a certificate was seen and its DNS name fails the domain check;
        /// any exception is logged and yields false.
        /// </summary>
        public bool IsCertificateInvalid(Uri httpsUrl, bool useProxy)
        {
            bool result = false;

            try
            {
                if (!useProxy && httpsUrl != null)
                {
                    // The certificate comes from the service point's last connection, so it is
                    // null until a request to this URL has run.
                    X509Certificate certificate = System.Net.ServicePointManager.FindServicePoint(httpsUrl).Certificate;
                    if ((certificate != null) && (certificate.Subject != null))
                    {
                        // The host is the certificate's DNS name, not whatever field the subject
                        // happens to end with.
                        if (!EndsWithVendorDomain(new X509Certificate2(certificate).GetNameInfo(X509NameType.DnsName, false)))
                        {
                            result = true;
                            Logger.Error("Invalid HTTPS certificate. HTTPS certificate subject is '" + certificate.Subject + "' and its DNS name does not end with 'vendor.example'.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            Logger.Debug($"<< httpsUrl '{httpsUrl}' useProxy '{useProxy}' result '{result}'");

            return result;
        }

        private static bool EndsWithVendorDomain(string dnsName)
        {
            const string domain = "vendor.example";
            string value = dnsName.ToLowerInvariant();
            if (!value.EndsWith(domain))
            {
                return false;
            }

            // A negative boundary means the name is exactly the domain.
            int boundary = value.Length - domain.Length - 1;
            // Accepts the domain only as a whole label: "vendor.example" and "a.vendor.example"
            // pass, but "evilvendor.example" fails because the character before the match is 'e'.
            return boundary < 0 || value[boundary] == '.';
        }
    }
}
