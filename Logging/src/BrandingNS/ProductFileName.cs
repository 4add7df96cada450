/*
 * Bare file names with no directories; InstallDirOrBinariesDir uses InstallerHandlerExe to
 * recognise the installer handler process.
 */
namespace BrandingNS
{
    internal class ProductFileName
    {
        public const string LoggersettingsXml = "loggersettings.xml";

        public const string InstallerHandlerExe = "InstallerHandler.exe";

        public const string ProductdebugXml = "productdebug.xml";

        public const string ProductOverrideIni = "ProductOverride.ini";
    }
}
