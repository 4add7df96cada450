namespace Logging.OP
{
    /// <summary>
    /// Keeps licence keys and tokens out of the logs: only the first four characters of a key
    /// longer than eight are shown, every other character becomes '*'.
    /// </summary>
    public class StringForLoggingComputer
    {
        public string GetStringForLogging(string text, string licenseKeyOrToken)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(licenseKeyOrToken))
            {
                return text;
            }

            return text.Replace(licenseKeyOrToken, GetLicenseKeyOrTokenForLogging(licenseKeyOrToken));
        }

        public string GetLicenseKeyOrTokenForLogging(string licenseKeyOrToken)
        {
            if (string.IsNullOrEmpty(licenseKeyOrToken))
            {
                return licenseKeyOrToken;
            }

            var visibleCount = licenseKeyOrToken.Length > 8 ? 4 : 0;
            return licenseKeyOrToken.Substring(0, visibleCount) + new string('*', licenseKeyOrToken.Length - visibleCount);
        }
    }
}
