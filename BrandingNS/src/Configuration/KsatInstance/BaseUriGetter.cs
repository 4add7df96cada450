using System;
using System.IO;
using BrandingNS;

namespace Configuration.KsatInstance
{
    /// <summary>
    /// The phish-alert API's base URI for a licence key: that of the key's instance, unless
    /// poeProductOverride.ini sets NonAutoupdate_BaseUri (test setups point it at their server).
    /// </summary>
    public class BaseUriGetter
    {
        private const string OverrideKeyName = "NonAutoupdate_BaseUri";

        public string Get(string licenseKeyOrToken)
        {
            var baseUri = new Urls_VerySimpleMethods().GetProductBaseUri(new LicenseKeyOrTokenWithOptionalKsatInstance(licenseKeyOrToken).GetKsatInstance());

            var overrideBaseUri = ReadOverrideBaseUri();
            return string.IsNullOrEmpty(overrideBaseUri) ? baseUri : overrideBaseUri;
        }

        /// <summary>
        /// BrandingNS lies below Common, so Common's IniFile can't be used here; this reads the key
        /// by the same rule: only after a line break, up to the next one.
        /// </summary>
        private static string ReadOverrideBaseUri()
        {
            var iniFilePath = new ExoticFiles().GetProductOverrideIniFilePath();
            if (!File.Exists(iniFilePath))
            {
                return null;
            }

            var text = File.ReadAllText(iniFilePath);
            var start = Environment.NewLine + OverrideKeyName + "=";
            var startIndex = text.IndexOf(start, StringComparison.Ordinal);
            if (startIndex < 0)
            {
                return null;
            }

            startIndex += start.Length;
            var endIndex = text.IndexOf(Environment.NewLine, startIndex, StringComparison.Ordinal);
            return endIndex < 0 ? text.Substring(startIndex) : text.Substring(startIndex, endIndex - startIndex);
        }
    }
}
