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
        /// Returns true only when a certificate was seen and its subject fails the domain check;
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
                        if (!EndsWithVendorDomain(certificate.Subject))
                        {
                            result = true;
                            Logger.Error("Invalid HTTPS certificate. HTTPS certificate subject is '" + certificate.Subject + "' and does not end with 'vendor.example'.");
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

        private static bool EndsWithVendorDomain(string subject)
        {
            const string domain = "vendor.example";
            string value = subject.ToLowerInvariant();
            if (!value.EndsWith(domain))
            {
                return false;
            }

            // A negative boundary means the subject is exactly the domain.
            int boundary = value.Length - domain.Length - 1;
            // Accepts the domain only as a whole label: "CN=vendor.example" and
            // "CN=a.vendor.example" pass, but "CN=evilvendor.example" fails because the character
            // before the match is 'e'.
            return boundary < 0 || value[boundary] == '.' || value[boundary] == '=';
        }
    }
}
