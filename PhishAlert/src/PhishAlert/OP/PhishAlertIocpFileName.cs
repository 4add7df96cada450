/*
 * Builds the temp-folder path for exported items as phish_alert_iocp_v, then the first three
 * fields of the product version, then the extension with any leading dots removed. For example,
 * version 1.2.3 with ".msg" or "msg" gives phish_alert_iocp_v1.2.3.msg.
 */
using System.IO;

using Logging.Shared;

namespace PhishAlert.OP
{
    internal class PhishAlertIocpFileName
    {
        public string GetFilePath(string fileExtension)
        {
            return Path.Combine(Path.GetTempPath(), GetFileName(fileExtension));
        }

        private const string JustTheFilePrefix = "phish_alert_iocp_v";

        public string GetFileName(string fileExtension)
        {
            string versionString = new VersionOfProduct().GetVersionOfProduct().ToString(3);
            return JustTheFilePrefix + versionString + "." + fileExtension.TrimStart(new char[] { '.' });
        }
    }
}
