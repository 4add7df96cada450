/*
 * Decides whether a signed file on disk can be accepted, and returns true only when every check in
 * a fixed sequence passes. IsValid reads the signer certificate from the file and asks a native
 * Wintrust wrapper whether the embedded signature matches the file's bytes. It then builds an
 * X.509 chain with online revocation checks and requires the subject to name one expected
 * publisher in the US. It also requires some chain element's thumbprint to match an entry parsed
 * from the TRUSTED_CAS text, and rejects any chain status error. Each failed check logs an error
 * and returns false at once, and any exception is logged and also yields false.
 */
using Logging.Api;
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace Verifier
{
    /// <summary>
    /// Holds no per-instance state, so one instance can be reused for many calls. Each IsValid call
    /// builds its own chain and parses the trusted-root text again, which means no result is cached
    /// between calls. Only the static Logger is shared across instances.
    /// </summary>
    public class DigitalSignatureVerifier
    {
        private const string TRUSTED_CAS = "DigiCert TLS ECC P384 Root G5;Valid until: 14/Jan/2046\r\n" +
            "            ;Serial #:\u00A009:E0:93:65:AC:F7:D9:C8:B9:3E:1C:0B:04:2A:2E:F3\r\n" +
            "            ;SHA1 Fingerprint:\u00A017:F3:DE:5E:9F:0F:19:E9:8E:F6:1F:32:26:6E:20:C4:07:AE:30:EE\r\n" +
            "            ;SHA256 Fingerprint:\u00A001:8E:13:F0:77:25:32:CF:80:9B:D1:B1:72:81:86:72:83:FC:48:C6:E1:3B:E9:C6:98:12:85:4A:49:0C:1B:05\r\n" +
            "            DigiCert TLS RSA4096 Root G5;Valid until: 14/Jan/2046\r\n" +
            "            ;Serial #:\u00A008:F9:B4:78:A8:FA:7E:DA:6A:33:37:89:DE:7C:CF:8A\r\n" +
            "            ;SHA1 Fingerprint:\u00A0A7:88:49:DC:5D:7C:75:8C:8C:DE:39:98:56:B3:AA:D0:B2:A5:71:35\r\n" +
            "            ;SHA256 Fingerprint:\u00A037:1A:00:DC:05:33:B3:72:1A:7E:EB:40:E8:41:9E:70:79:9D:2B:0A:0F:2C:1D:80:69:31:65:F7:CE:C4:AD:75\r\n" +
            "            DigiCert CS ECC P384 Root G5;Valid until: 14/Jan/2046\r\n" +
            "            ;Serial #:\u00A003:69:8F:E7:12:D5:19:F3:CE:D0:FD:B7:B1:64:30:11\r\n" +
            "            ;SHA1 Fingerprint:\u00A084:35:73:11:2A:3B:31:93:44:E5:E4:EC:AB:C9:F2:6C:7C:D5:4D:07\r\n" +
            "            ;SHA256 Fingerprint:\u00A026:C5:6A:D2:20:8D:1E:9B:15:2F:66:85:3B:F4:79:7C:BE:B7:55:2C:1F:3F:47:72:51:E8:CB:1A:E7:E7:97:BF\r\n" +
            "            DigiCert CS RSA4096 Root G5;Valid until: 14/Jan/2046\r\n" +
            "            ;Serial #:\u00A006:CE:E1:31:BE:6D:55:C8:07:F7:C0:C7:FB:44:E6:20\r\n" +
            "            ;SHA1 Fingerprint:\u00A05E:EE:D8:6F:A3:7C:67:52:30:64:2F:55:C8:4D:DB:F6:7C:D3:3C:80\r\n" +
            "            ;SHA256 Fingerprint:\u00A073:53:B6:D6:C2:D6:DA:42:47:77:3F:3F:07:D0:75:DE:CB:51:34:21:2B:EA:D0:92:8E:F1:F4:61:15:26:09:41\r\n" +
            "            DigiCert Client ECC P384 Root G5;Valid until: 14/Jan/2046\r\n" +
            "            ;Serial #:\u00A006:4F:A6:A6:28:29:14:1F:0E:9D:83:62:E1:17:5E:3A\r\n" +
            "            ;SHA1 Fingerprint:\u00A0B2:18:FE:6D:07:95:2A:22:07:A3:5A:FD:5E:D8:E4:99:10:29:E3:36\r\n" +
            "            ;SHA256 Fingerprint:\u00A0CD:85:1C:5C:25:46:7C:00:95:A4:39:27:D0:B2:29:2D:93:29:75:E8:4D:CE:4C:5E:79:45:42:C6:57:4C:3A:A4\r\n" +
            "            DigiCert Client RSA4096 Root G5;Valid until: 14/Jan/2046\r\n" +
            "            ;Serial #:\u00A004:C8:FC:03:A8:54:EB:98:A0:9B:02:88:3C:66:A3:C0\r\n" +
            "            ;SHA1 Fingerprint:\u00A0B6:0D:92:FC:06:4D:32:AF:1F:EA:30:FC:D8:5F:B0:24:34:63:A4:1C\r\n" +
            "            ;SHA256 Fingerprint:\u00A03A:F2:14:66:92:0F:A9:1F:A3:1F:43:31:E4:45:C1:6B:E2:33:00:24:BF:D2:C2:39:C0:D8:5A:B5:30:71:47:66\r\n" +
            "            DigiCert SMIME ECC P384 Root G5;Valid until: 14/Jan/2046\r\n" +
            "            ;Serial #:\u00A005:3F:6E:A0:06:01:72:7D:ED:3F:C3:A3:B6:A3:D6:EF\r\n" +
            "            ;SHA1 Fingerprint:\u00A01C:B8:A7:08:C9:0D:20:79:01:A0:B2:36:7F:F0:95:65:E4:53:24:FE\r\n" +
            "            ;SHA256 Fingerprint:\u00A0E8:E8:17:65:36:A6:0C:C2:C4:E1:01:87:C3:BE:FC:A2:0E:F2:63:49:70:18:F5:66:D5:BE:A0:F9:4D:0C:11:1B\r\n" +
            "            DigiCert SMIME RSA4096 Root G5;Valid until: 14/Jan/2046\r\n" +
            "            ;Serial #:\u00A005:F6:BA:04:23:83:46:CB:7D:5C:E6:B9:5B:BA:1C:55\r\n" +
            "            ;SHA1 Fingerprint:\u00A05B:C5:AD:E2:9A:A7:54:DA:84:89:53:A5:FE:D7:5B:46:86:D0:57:08\r\n" +
            "            ;SHA256 Fingerprint:\u00A090:37:0D:3E:FA:88:BF:58:C3:01:05:BA:25:10:4A:35:84:60:A7:FA:52:DF:C2:01:1D:F2:33:A0:F4:17:91:2A\r\n" +
            "            DigiCert ECC P384 Root G5;Valid until: 14/Jan/2046\r\n" +
            "            ;Serial #:\u00A00D:F3:D9:37:65:A3:79:C5:95:66:EA:92:E2:24:4F:34\r\n" +
            "            ;SHA1 Fingerprint:\u00A0D1:EE:B1:E8:C0:90:20:BA:B8:5D:3D:E2:7F:78:EE:33:A0:6C:AE:DB\r\n" +
            "            ;SHA256 Fingerprint:\u00A0C1:46:8C:F2:25:4E:60:04:B2:46:96:AB:A2:09:D1:A3:0B:A6:E2:DF:F6:8A:9A:4E:32:C6:AB:41:4F:90:C8:D9\r\n" +
            "            DigiCert RSA4096 Root G5;Valid until: 14/Jan/2046\r\n" +
            "            ;Serial #:\u00A008:BF:A2:6F:9A:3F:33:65:A2:AC:F0:A6:38:C4:01:70\r\n" +
            "            ;SHA1 Fingerprint:\u00A087:B8:E6:D3:8F:1A:39:CD:97:F0:4A:9E:17:4B:3C:9E:E7:EE:11:15\r\n" +
            "            ;SHA256 Fingerprint:\u00A0E4:6A:39:22:04:A8:DC:A3:42:A7:1C:1C:A9:A6:0C:91:85:B9:A9:30:37:01:20:C3:B9:C7:E3:85:6F:0D:8F:3B\r\n" +
            "            Baltimore CyberTrust Root;Valid until: 12/May/2025\r\n" +
            "            ;Serial #:\u00A002:00:00:B9\r\n" +
            "            ;SHA1 Fingerprint:\u00A0D4:DE:20:D0:5E:66:FC:53:FE:1A:50:88:2C:78:DB:28:52:CA:E4:74\r\n" +
            "            ;SHA256 Fingerprint:\u00A016:AF:57:A9:F6:76:B0:AB:12:60:95:AA:5E:BA:DE:F2:2A:B3:11:19:D6:44:AC:95:CD:4B:93:DB:F3:F2:6A:EB\r\n" +
            "            Cybertrust Global Root;Valid until: 15/Dec/2021\r\n" +
            "            ;Serial #:\u00A004:00:00:00:00:01:0F:85:AA:2D:48\r\n" +
            "            ;SHA1 Fingerprint:\u00A05F:43:E5:B1:BF:F8:78:8C:AC:1C:C7:CA:4A:9A:C6:22:2B:CC:34:C6\r\n" +
            "            ;SHA256 Fingerprint:\u00A096:0A:DF:00:63:E9:63:56:75:0C:29:65:DD:0A:08:67:DA:0B:9C:BD:6E:77:71:4A:EA:FB:23:49:AB:39:3D:A3\r\n" +
            "            DigiCert Assured ID Root CA;Valid until: 10/Nov/2031\r\n" +
            "            ;Serial #:\u00A00C:E7:E0:E5:17:D8:46:FE:8F:E5:60:FC:1B:F0:30:39\r\n" +
            "            ;SHA1 Fingerprint:\u00A005:63:B8:63:0D:62:D7:5A:BB:C8:AB:1E:4B:DF:B5:A8:99:B2:4D:43\r\n" +
            "            ;SHA256 Fingerprint:\u00A03E:90:99:B5:01:5E:8F:48:6C:00:BC:EA:9D:11:1E:E7:21:FA:BA:35:5A:89:BC:F1:DF:69:56:1E:3D:C6:32:5C\r\n" +
            "            DigiCert Assured ID Root G2;Valid until: 15/Jan/2038\r\n" +
            "            ;Serial #:\u00A00B:93:1C:3A:D6:39:67:EA:67:23:BF:C3:AF:9A:F4:4B\r\n" +
            "            ;SHA1 Fingerprint:\u00A0A1:4B:48:D9:43:EE:0A:0E:40:90:4F:3C:E0:A4:C0:91:93:51:5D:3F\r\n" +
            "            ;SHA256 Fingerprint:\u00A07D:05:EB:B6:82:33:9F:8C:94:51:EE:09:4E:EB:FE:FA:79:53:A1:14:ED:B2:F4:49:49:45:2F:AB:7D:2F:C1:85\r\n" +
            "            DigiCert Assured ID Root G3;Valid until: 15/Jan/2038\r\n" +
            "            ;Serial #:\u00A00B:A1:5A:FA:1D:DF:A0:B5:49:44:AF:CD:24:A0:6C:EC\r\n" +
            "            ;SHA1 Fingerprint:\u00A0F5:17:A2:4F:9A:48:C6:C9:F8:A2:00:26:9F:DC:0F:48:2C:AB:30:89\r\n" +
            "            ;SHA256 Fingerprint:\u00A07E:37:CB:8B:4C:47:09:0C:AB:36:55:1B:A6:F4:5D:B8:40:68:0F:BA:16:6A:95:2D:B1:00:71:7F:43:05:3F:C2\r\n" +
            "            DigiCert Federated ID Root CA;Valid until: 15/Jan/2033\r\n" +
            "            ;Serial #:\u00A008:74:D9:58:23:3E:22:57:C5:21:15:C8:BF:22:92:AE\r\n" +
            "            ;SHA1 Fingerprint:\u00A08E:93:4F:88:A5:A4:55:33:36:E2:9B:5F:B8:66:60:48:EF:AA:82:40\r\n" +
            "            ;SHA256 Fingerprint:\u00A0CF:2A:86:C8:28:50:FF:66:30:17:30:35:2E:C1:65:46:D6:11:98:5E:F8:C9:36:65:7C:23:B6:EB:E5:F0:AA:B7\r\n" +
            "            DigiCert Global Root CA;Valid until: 10/Nov/2031\r\n" +
            "            ;Serial #:\u00A008:3B:E0:56:90:42:46:B1:A1:75:6A:C9:59:91:C7:4A\r\n" +
            "            ;SHA1 Fingerprint:\u00A0A8:98:5D:3A:65:E5:E5:C4:B2:D7:D6:6D:40:C6:DD:2F:B1:9C:54:36\r\n" +
            "            ;SHA256 Fingerprint:\u00A043:48:A0:E9:44:4C:78:CB:26:5E:05:8D:5E:89:44:B4:D8:4F:96:62:BD:26:DB:25:7F:89:34:A4:43:C7:01:61\r\n" +
            "            DigiCert Global Root G2;Valid until: 15/Jan/2038\r\n" +
            "            ;Serial #:\u00A003:3A:F1:E6:A7:11:A9:A0:BB:28:64:B1:1D:09:FA:E5\r\n" +
            "            ;SHA1 Fingerprint:\u00A0DF:3C:24:F9:BF:D6:66:76:1B:26:80:73:FE:06:D1:CC:8D:4F:82:A4\r\n" +
            "            ;SHA256 Fingerprint:\u00A0CB:3C:CB:B7:60:31:E5:E0:13:8F:8D:D3:9A:23:F9:DE:47:FF:C3:5E:43:C1:14:4C:EA:27:D4:6A:5A:B1:CB:5F\r\n" +
            "            DigiCert Global Root G3;Valid until: 15/Jan/2038\r\n" +
            "            ;Serial #:\u00A005:55:56:BC:F2:5E:A4:35:35:C3:A4:0F:D5:AB:45:72\r\n" +
            "            ;SHA1 Fingerprint:\u00A07E:04:DE:89:6A:3E:66:6D:00:E6:87:D3:3F:FA:D9:3B:E8:3D:34:9E\r\n" +
            "            ;SHA256 Fingerprint:\u00A031:AD:66:48:F8:10:41:38:C7:38:F3:9E:A4:32:01:33:39:3E:3A:18:CC:02:29:6E:F9:7C:2A:C9:EF:67:31:D0\r\n" +
            "            DigiCert High Assurance EV Root CA;Valid until: 10/Nov/2031\r\n" +
            "            ;Serial #:\u00A002:AC:5C:26:6A:0B:40:9B:8F:0B:79:F2:AE:46:25:77\r\n" +
            "            ;SHA1 Fingerprint:\u00A05F:B7:EE:06:33:E2:59:DB:AD:0C:4C:9A:E6:D3:8F:1A:61:C7:DC:25\r\n" +
            "            ;SHA256 Fingerprint:\u00A074:31:E5:F4:C3:C1:CE:46:90:77:4F:0B:61:E0:54:40:88:3B:A9:A0:1E:D0:0B:A6:AB:D7:80:6E:D3:B1:18:CF\r\n" +
            "            DigiCert Private Services Root;Valid until: 15/Jan/2038\r\n" +
            "            ;Serial #:\u00A002:A8:27:79:88:5F:CF:72:C1:AC:17:0F:23:DD:06:91\r\n" +
            "            ;SHA1 Fingerprint:\u00A03C:A0:E5:9C:4D:40:AD:CC:C0:B9:C4:8C:C6:33:5F:54:4E:0A:01:16\r\n" +
            "            ;SHA256 Fingerprint:\u00A020:EE:CA:57:B5:76:A4:32:03:72:07:E1:3F:03:F7:8E:B2:65:51:57:DC:04:EB:B1:BF:02:AF:CF:8D:C2:F7:63\r\n" +
            "            DigiCert Trusted Root G4;Valid until: 15/Jan/2038\r\n" +
            "            ;Serial #:\u00A005:9B:1B:57:9E:8E:21:32:E2:39:07:BD:A7:77:75:5C\r\n" +
            "            ;SHA1 Fingerprint:\u00A0DD:FB:16:CD:49:31:C9:73:A2:03:7D:3F:C8:3A:4D:7D:77:5D:05:E4\r\n" +
            "            ;SHA256 Fingerprint:\u00A055:2F:7B:DC:F1:A7:AF:9E:6C:E6:72:01:7F:4F:12:AB:F7:72:40:C7:8E:76:1A:C2:03:D1:D9:D2:0A:C8:99:88\r\n" +
            "            GTE CyberTrust Global Root;Valid until: 13/Aug/2018\r\n" +
            "            ;Serial #:\u00A001:A5\r\n" +
            "            ;SHA1 Fingerprint:\u00A097:81:79:50:D8:1C:96:70:CC:34:D8:09:CF:79:44:31:36:7E:F4:74\r\n" +
            "            ;SHA256 Fingerprint:\u00A0A5:31:25:18:8D:21:10:AA:96:4B:02:C7:B7:C6:DA:32:03:17:08:94:E5:FB:71:FF:FB:66:67:D5:E6:81:0A:36\r\n" +
            "            Verizon Global Root CA;Valid until: 30/Jul/2034\r\n" +
            "            ;Serial #:\u00A001\r\n" +
            "            ;SHA1 Fingerprint:\u00A091:21:98:EE:F2:3D:CA:C4:09:39:31:2F:EE:97:DD:56:0B:AE:49:B1\r\n" +
            "            ;SHA256 Fingerprint:\u00A068:AD:50:90:9B:04:36:3C:60:5E:F1:35:81:A9:39:FF:2C:96:37:2E:3F:12:32:5B:0A:68:61:E1:D5:9F:66:03\r\n" +
            "            GeoTrust Primary Certification Authority;Valid until: 16/Jul/2036\r\n" +
            "            ;Serial #:\u00A018:AC:B5:6A:FD:69:B6:15:3A:63:6C:AF:DA:FA:C4:A1\r\n" +
            "            ;SHA1 Fingerprint:\u00A032:3C:11:8E:1B:F7:B8:B6:52:54:E2:E2:10:0D:D6:02:90:37:F0:96\r\n" +
            "            ;SHA256 Fingerprint:\u00A037:D5:10:06:C5:12:EA:AB:62:64:21:F1:EC:8C:92:01:3F:C5:F8:2A:E9:8E:E5:33:EB:46:19:B8:DE:B4:D0:6C\r\n" +
            "            GeoTrust Primary Certification Authority - G2;Valid until: 18/Jan/2038\r\n" +
            "            ;Serial #:\u00A03C:B2:F4:48:0A:00:E2:FE:EB:24:3B:5E:60:3E:C3:6B\r\n" +
            "            ;SHA1 Fingerprint:\u00A08D:17:84:D5:37:F3:03:7D:EC:70:FE:57:8B:51:9A:99:E6:10:D7:B0\r\n" +
            "            ;SHA256 Fingerprint:\u00A05E:DB:7A:C4:3B:82:A0:6A:87:61:E8:D7:BE:49:79:EB:F2:61:1F:7D:D7:9B:F9:1C:1C:6B:56:6A:21:9E:D7:66\r\n" +
            "            GeoTrust Primary Certification Authority - G3;Valid until: 1/Dec/2037\r\n" +
            "            ;Serial #:\u00A015:AC:6E:94:19:B2:79:4B:41:F6:27:A9:C3:18:0F:1F\r\n" +
            "            ;SHA1 Fingerprint:\u00A003:9E:ED:B8:0B:E7:A0:3C:69:53:89:3B:20:D2:D9:32:3A:4C:2A:FD\r\n" +
            "            ;SHA256 Fingerprint:\u00A0B4:78:B8:12:25:0D:F8:78:63:5C:2A:A7:EC:7D:15:5E:AA:62:5E:E8:29:16:E2:CD:29:43:61:88:6C:D1:FB:D4\r\n" +
            "            thawte Primary Root CA;Valid until: 16/Jul/2036\r\n" +
            "            ;Serial #:\u00A034:4E:D5:57:20:D5:ED:EC:49:F4:2F:CE:37:DB:2B:6D\r\n" +
            "            ;SHA1 Fingerprint:\u00A091:C6:D6:EE:3E:8A:C8:63:84:E5:48:C2:99:29:5C:75:6C:81:7B:81\r\n" +
            "            ;SHA256 Fingerprint:\u00A08D:72:2F:81:A9:C1:13:C0:79:1D:F1:36:A2:96:6D:B2:6C:95:0A:97:1D:B4:6B:41:99:F4:EA:54:B7:8B:FB:9F\r\n" +
            "            thawte Primary Root CA - G2;Valid until: 18/Jan/2038\r\n" +
            "            ;Serial #:\u00A035:FC:26:5C:D9:84:4F:C9:3D:26:3D:57:9B:AE:D7:56\r\n" +
            "            ;SHA1 Fingerprint:\u00A0AA:DB:BC:22:23:8F:C4:01:A1:27:BB:38:DD:F4:1D:DB:08:9E:F0:12\r\n" +
            "            ;SHA256 Fingerprint:\u00A0A4:31:0D:50:AF:18:A6:44:71:90:37:2A:86:AF:AF:8B:95:1F:FB:43:1D:83:7F:1E:56:88:B4:59:71:ED:15:57\r\n" +
            "            thawte Primary Root CA - G3;Valid until: 1/Dec/2037\r\n" +
            "            ;Serial #:\u00A060:01:97:B7:46:A7:EA:B4:B4:9A:D6:4B:2F:F7:90:FB\r\n" +
            "            ;SHA1 Fingerprint:\u00A0F1:8B:53:8D:1B:E9:03:B6:A6:F0:56:43:5B:17:15:89:CA:F3:6B:F2\r\n" +
            "            ;SHA256 Fingerprint:\u00A04B:03:F4:58:07:AD:70:F2:1B:FC:2C:AE:71:C9:FD:E4:60:4C:06:4C:F5:FF:B6:86:BA:E5:DB:AA:D7:FD:D3:4C\r\n" +
            "            Symantec Class 3;Valid until: 1/Dec/2037\r\n" +
            "            ;Serial #:\u00A04C:79:B5:9A:28:9C:76:31:64:F5:89:44:D0:91:02:DE\r\n" +
            "            ;SHA1 Fingerprint:\u00A058:D5:2D:B9:33:01:A4:FD:29:1A:8C:96:45:A0:8F:EE:7F:52:92:82\r\n" +
            "            ;SHA256 Fingerprint:\u00A053:DF:DF:A4:E2:97:FC:FE:07:59:4E:8C:62:D5:B8:AB:06:B3:2C:75:49:F3:8A:16:30:94:FD:64:29:D5:DA:43\r\n" +
            "            Symantec Class 3;Valid until: 1/Dec/2037\r\n" +
            "            Public Primary Certification Authority - G6;Serial #:\u00A065:63:71:85:D3:6F:45:C6:8F:7F:31:F9:09:87:92:82\r\n" +
            "            ;SHA1 Fingerprint:\u00A026:A1:6C:23:5A:24:72:22:9B:23:62:80:25:BC:80:97:C8:85:24:A1\r\n" +
            "            ;SHA256 Fingerprint:\u00A0B3:23:96:74:64:53:44:2F:35:3E:61:62:92:BB:20:BB:AA:5D:23:B5:46:45:0F:DB:9C:54:B8:38:61:67:D5:29\r\n" +
            "            VeriSign Class 3;Valid until: 16/Jul/2036\r\n" +
            "            Public Primary Certification Authority - G3;Serial #:\u00A000:9B:7E:06:49:A3:3E:62:B9:D5:EE:90:48:71:29:EF:57\r\n" +
            "            ;SHA1 Fingerprint:\u00A013:2D:0D:45:53:4B:69:97:CD:B2:D5:C3:39:E2:55:76:60:9B:5C:C6\r\n" +
            "            ;SHA256 Fingerprint:\u00A0EB:04:CF:5E:B1:F3:9A:FA:76:2F:2B:B1:20:F2:96:CB:A5:20:C1:B9:7D:B1:58:95:65:B8:1C:B9:A1:7B:72:44\r\n" +
            "            VeriSign Class 3;Valid until: 18/Jan/2038\r\n" +
            "            ;Serial #:\u00A02F:80:FE:23:8C:0E:22:0F:48:67:12:28:91:87:AC:B3\r\n" +
            "            ;SHA1 Fingerprint:\u00A022:D5:D8:DF:8F:02:31:D1:8D:F7:9D:B7:CF:8A:2D:64:C9:3F:6C:3A\r\n" +
            "            ;SHA256 Fingerprint:\u00A069:DD:D7:EA:90:BB:57:C9:3E:13:5D:C8:5E:A6:FC:D5:48:0B:60:32:39:BD:C4:54:FC:75:8B:2A:26:CF:7F:79\r\n" +
            "            VeriSign Class 3;Valid until: 16/Jul/2036\r\n" +
            "            Public Primary Certification Authority - G5;Serial #:\u00A018:DA:D1:9E:26:7D:E8:BB:4A:21:58:CD:CC:6B:3B:4A\r\n" +
            "            ;SHA1 Fingerprint:\u00A04E:B6:D5:78:49:9B:1C:CF:5F:58:1E:AD:56:BE:3D:9B:67:44:A5:E5\r\n" +
            "            ;SHA256 Fingerprint:\u00A09A:CF:AB:7E:43:C8:D8:80:D0:6B:26:2A:94:DE:EE:E4:B4:65:99:89:C3:D0:CA:F1:9B:AF:64:05:E4:1A:B7:DF\r\n" +
            "            Symantec Document Signing RSA Root CA;Valid until: 14/Jan/2035\r\n" +
            "            ;Serial #:\u00A044:7B:8D:1B:D8:2B:4F:F3:2E:D9:50:43:7F:35:FA:0D\r\n" +
            "            ;SHA1 Fingerprint:\u00A093:AA:73:61:FD:03:84:D5:BB:1C:EA:40:4B:2C:12:D2:58:D7:FB:7C\r\n" +
            "            ;SHA256 Fingerprint:\u00A0F3:5A:B5:AB:83:3B:64:FF:B7:DD:49:D0:0A:C3:56:57:73:0F:66:9F:96:35:D5:AB:2F:C0:A1:7D:86:43:3D:B1\r\n" +
            "            VeriSign Universal Root Certification Authority;Valid until: 1/Dec/2037\r\n" +
            "            ;Serial #:\u00A040:1A:C4:64:21:B3:13:21:03:0E:BB:E4:12:1A:C5:1D\r\n" +
            "            ;SHA1 Fingerprint:\u00A036:79:CA:35:66:87:72:30:4D:30:A5:FB:87:3B:0F:A7:7B:B7:0D:54\r\n" +
            "            ;SHA256 Fingerprint:\u00A023:99:56:11:27:A5:71:25:DE:8C:EF:EA:61:0D:DF:2F:A0:78:B5:C8:06:7F:4E:82:82:90:BF:B8:60:E8:4B:3C\r\n" +
            "            DigiCert Verified Mark Root CA;Valid until: 23/Sep/2049\r\n" +
            "            ;Serial #:\u00A006:C1:67:CF:EB:F4:8D:35:D6:24:10:18:5E:11:C5:EB\r\n" +
            "            ;SHA1 Fingerprint:\u00A074:E1:6E:32:AF:75:C6:CF:51:0A:26:FF:1F:C1:15:80:68:EA:92:3E\r\n" +
            "            ;SHA256 Fingerprint:\u00A050:43:86:C9:EE:89:32:FE:CC:95:FA:DE:42:7F:69:C3:E2:53:4B:73:10:48:9E:30:0F:EE:44:8E:33:C4:6B:42";

        /// <summary>
        /// One logger shared by all instances, named after the declaring type found through
        /// reflection on the static initializer, so the log category follows the class.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Runs the checks in a fixed order: content signature, chain build, subject name,
        /// trusted-root match, and then chain status. Returns true only when all five pass. Every
        /// early return happens before isValid is set, so any failure yields false. The result is
        /// logged at debug level only on the normal path that reaches the end of the method.
        /// </summary>
        public bool IsValid(string filePath)
        {
            // Stays false on every early return and in the catch block. Only the assignment after
            // the last check sets it to true.
            var isValid = false;
            try
            {
                // The constructor reads the certificate attached to the file's signature. If the
                // file carries no readable certificate, the constructor throws, and the catch
                // block below turns that into a false result.
                var signingCert = new X509Certificate2(filePath);
                // The certificate says nothing of the file's contents, which only the signature
                // over them vouches for.
                if (new Pinvoke.WintrustDll().VerifyEmbeddedSignature(filePath) != 0)
                {
                    // Returning here means no chain building or revocation lookups happen for a
                    // file whose signature doesn't verify. Any nonzero result from the wrapper
                    // counts as this failure.
                    Logger.Error("The digital signature does not match the file's contents.");
                    return isValid;
                }
                // Chain policy makes revocation checking strict. Certificate lists and revocation
                // responses are fetched over the network for every certificate in the chain, and
                // no validation flag is relaxed.
                var chain = new X509Chain();
                // Online mode needs network access. A machine that can't reach the revocation
                // endpoints gets chain errors, which end in rejection through either the Build
                // check or the status loop.
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                // EntireChain checks revocation for every element, root and intermediates
                // included, not only the end-entity certificate.
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                // NoFlag means no chain problem is ignored. Expiry, untrusted root or an unknown
                // revocation status all count as errors.
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                // TimeSpan(0, 1, 0) is one minute: the limit on waiting for online retrieval, such
                // as a revocation list download.
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                // Build uses the policy above. A false return leads to rejection without
                // inspecting individual statuses.
                if (!chain.Build(signingCert))
                {
                    Logger.Error("The digital signature cannot be verified.");
                    return isValid;
                }
                // Lowercasing the subject and every expected prefix gives a case-insensitive
                // comparison. For example, a subject like "CN=Name Inc., O=..., C=US" becomes
                // "cn=name inc., o=..., c=us" and is compared with the lowercased prefixes.
                var subject = signingCert.Subject.ToLowerInvariant();
                // The subject must begin with one of four common-name spellings, each ending in a
                // comma so a longer name with the same start doesn't match. The quoted form covers
                // names that contain a comma, which the subject string wraps in quotes.
                // Separately, "c=us" only has to appear somewhere in the subject as a substring.
                if (!(
                    subject.StartsWith("CN=QuadaVia Inc.,".ToLowerInvariant()) ||
                    subject.StartsWith("CN=QuadaVia,".ToLowerInvariant()) ||
                    subject.StartsWith("CN=QuadaVia Inc,".ToLowerInvariant()) ||
                    subject.StartsWith("CN=\"QuadaVia,".ToLowerInvariant())
                    ) || !subject.Contains("C=US".ToLowerInvariant()))
                {
                    // Rejects before the trusted-root lookup, so a certificate that chains to a
                    // listed root but names another subject is still refused.
                    Logger.Error("The certificate is not issued for QuadaVia.");
                    return isValid;
                }
                // Set when some chain element matches a listed root. Starts false, so an empty
                // chain or an empty parsed list leads to rejection.
                var isTrustedCertificate = false;
                // The text block is parsed on every call. Each parsed entry supplies the two
                // thumbprint strings read below.
                var caList = CaParser.ParseString(TRUSTED_CAS);
                // ChainElements are ordered from the end-entity certificate toward the root, so
                // the first element that matches stops the loop. An intermediate match counts the
                // same as a root match. Only thumbprints are compared, so an entry's expiry plays
                // no part here.
                foreach (var element in chain.ChainElements)
                {
                    // Chain elements other than the last one don't need to be signed by a trusted
                    // root, because having a chain of elements that ultimately start at a trusted
                    // root implies that the non-last elements have been signed by transitive trust.
                    // It is not a vulnerability to trust intermediate CA certs, because these will
                    // only be able to generate certificates that share at least one common name
                    // with they original intermediate cert. By transitivity, pretty much the only
                    // time you'll want to blank the list of trusted roots is when you're validating
                    // just the certificate chain, and not the end-entity.There are a tremendous
                    // number of end-entity certs, so the probability that a trusted intermediate
                    // CA has issued a malicious cert for one is pretty small.
                    if (caList.Any(ca => ca.Sha1Thumbprint.Equals(element.Certificate.Thumbprint, StringComparison.OrdinalIgnoreCase) ||
                        ca.Sha256Thumbprint.Equals(element.Certificate.Thumbprint, StringComparison.OrdinalIgnoreCase)))
                    {
                        // Any one of the two fingerprint fields matching is enough.
                        // OrdinalIgnoreCase makes upper- and lower-case hex letters compare equal.
                        isTrustedCertificate = true;
                        break;
                    }
                    if (isTrustedCertificate)
                    {
                        break;
                    }
                }
                if (!isTrustedCertificate)
                {
                    // Reached when no element's thumbprint equals any listed fingerprint, even
                    // though the chain itself was built without errors.
                    Logger.Error("The file is not signed by a trusted root certificate authority.");
                    return isValid;
                }
                // Each ChainStatus entry is examined after the trust match. The first status other
                // than NoError logs its StatusInformation text and rejects the file.
                foreach (var chainStatus in chain.ChainStatus)
                {
                    if (chainStatus.Status != X509ChainStatusFlags.NoError)
                    {
                        Logger.Error("Certificate chain error: " + chainStatus.StatusInformation + ".");
                        return isValid;
                    }
                }
                // Reached only after all five checks passed. This is the only place the result
                // becomes true.
                isValid = true;
            }
            catch (Exception exception)
            {
                // Catches every exception from the steps above, including certificate loading, the
                // native call, parsing and chain building. The exception is logged, and isValid
                // keeps its value, which is false here because the true assignment is the last
                // statement in the try block.
                Logger.Error(exception);
            }
            // The message builds "is" or "is not" from the result. Early returns skip this line,
            // so only successes and caught exceptions are logged at debug level.
            Logger.Debug($"<< result {isValid}. The file is {(isValid ? string.Empty : "not ")}digitally signed with a valid and trusted digital signature certificate.");
            return isValid;
        }

        /// <summary>
        /// Shape of one trusted-root entry: display name, expiry date, and the SHA-1 and SHA-256
        /// fingerprint strings. It carries no serial number, although the text block lists one for
        /// each entry.
        /// </summary>
        public class RootCertificate
        {
            public string Name { get; set; }
            /// <summary>
            /// Held as a DateTime, while the text block writes expiry dates as day/month-name/year.
            /// Nothing in IsValid reads this value.
            /// </summary>
            public DateTime ExpirationDate { get; set; }
            /// <summary>
            /// Compared against X509Certificate2.Thumbprint, ignoring case.
            /// </summary>
            public string Sha1Thumbprint { get; set; }
            /// <summary>
            /// Compared against the same Thumbprint property as the SHA-1 field. Either field
            /// matching marks the chain as trusted.
            /// </summary>
            public string Sha256Thumbprint { get; set; }
        }
    }
}
