/*
 * Holds compile-time string constants for product naming, installer identity and defaults. Several
 * are composed from others, so changing a base constant such as the company name or the no-space
 * product name changes every constant built from it.
 */
namespace BrandingNS
{
    internal class Branding
    {
        public const string CompanyName = "QuadaVia";
        public const string CompanyName_Long = CompanyName + ", Inc.";

        public const string ProductName_WithoutCompany = "Phish Alert Button";
        public const string ProductName_Normal = CompanyName + " " + ProductName_WithoutCompany; //QuadaVia Phish Alert Button
        public const string ProductName_TwoLetterShort = "poe";
        public const string ProductName_WithoutCompany_WithoutSpaces = "PhishAlertButton";

        public const string ProductOfPreviousGeneration_ProductName_Normal = "Phish Alert";
        public const string MessageBoxTitle = ProductName_Normal;

        public const string MsiProductId = "F4410196-6904-4B3D-B8BC-D92EB60C9431";
        public const string MsiUpgradeCode = "4BFAE272-C8B7-43E0-8061-28C3D06DEB48";

        /// <summary>
        /// Both installer file names are the no-space product name followed by a Setup suffix and
        /// the .exe or .msi extension.
        /// </summary>
        public const string InstallerExeShortFileName = ProductName_WithoutCompany_WithoutSpaces + "Setup.exe";
        public const string InstallerMsiShortFileName = ProductName_WithoutCompany_WithoutSpaces + "Setup.msi";

        /// <summary>
        /// The service name is the two-letter short name followed by opmanager, all in lower case.
        /// </summary>
        public const string WindowsService_OpManager_ServiceName = ProductName_TwoLetterShort + "opmanager";

        public const string DefaultReportButtonText = ProductOfPreviousGeneration_ProductName_Normal;
        public const string DefaultReportGroupText = CompanyName;

        public const string SetupBootstrapper_ComponentID_MainInstaller = "MainInstaller";
        public const string ProductOfPreviousGeneration_WixBundleUpgradeCode = "";

        public const string AutoUpdate_UpdateRequest_Identifier = "com.quadavia.phishalertbutton1";
    }
}
