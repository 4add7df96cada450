/*
 * Reads the program's raw command line by plain substring search. Flags are found with Contains,
 * and quoted values such as the license key or the proxy server are cut out between a fixed prefix
 * and the next double quote. A lone underscore as a value counts as empty. Silent mode is derived
 * from the key, the upgrade flag and the silent flag together.
 */
using Common.String;
using Logging.OP;

namespace InstallerHelper
{
    internal class CommandLineOfProgram
    {
        private readonly string commandLine;

        public CommandLineOfProgram(string commandLine)
        {
            this.commandLine = commandLine;
        }

        public string GetCommandLineForLogging()
        {
            return new Logging.OP.StringForLoggingComputer().GetStringForLogging(this.commandLine, this.Get_LicenseKeyOrToken());
        }

        public bool Is_ProductUpgrade()
        {
            // Matches only the exact text --ProductUpgrade "1" with one space; any other value or
            // spacing counts as not an upgrade.
            return this.commandLine.Contains("--ProductUpgrade \"1\"");
        }

        public string Get_LicenseKeyOrToken()
        {
            return ReplaceUnderscoreWithBlank(new ExtractorFromString().GetStringBetween(this.commandLine, "--LicenseKey \"", "\"", true));
        }

        public bool IsSilent()
        {
            // Any one of three makes the run silent: a non-empty license key, an upgrade, or
            // --IsSilent. E.g. --LicenseKey "_" alone gives an empty key and so is not silent.
            return !string.IsNullOrEmpty(this.Get_LicenseKeyOrToken())
                   || this.Is_ProductUpgrade()
                   || this.commandLine.Contains("--IsSilent");
        }

        public bool Is_Install()
        {
            return this.commandLine.Contains("--Install");
        }

        public bool Is_AllowOffline()
        {
            return this.commandLine.Contains("--AllowOffline \"1\"");
        }

        public bool Is_Uninstall()
        {
            return this.commandLine.Contains("--Uninstall");
        }

        public string GetProxyServer()
        {
            return ReplaceUnderscoreWithBlank(new ExtractorFromString().GetStringBetween(this.commandLine, "--ProxyServer \"", "\"", true));
        }

        public bool Is_StopOpmanagerexe()
        {
            return this.commandLine.Contains("--StopOpmanagerexe");
        }

        /// <summary>
        /// Only the exact text "_" becomes empty, so a caller can pass a placeholder for no value;
        /// any other text, null included, is returned unchanged.
        /// </summary>
        private string ReplaceUnderscoreWithBlank(string text)
        {
            if (text == "_")
            {
                return string.Empty;
            }

            return text;
        }
    }
}
