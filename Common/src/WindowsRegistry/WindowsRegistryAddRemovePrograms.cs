using System;
using System.Reflection;
using BrandingNS;
using Logging.Api;
using Microsoft.Win32;

namespace Common.WindowsRegistry
{
    /// <summary>
    /// Reads an MSI product's Add/Remove Programs entry, HKLM
    /// SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{product id}, in the 32-bit view where
    /// the product's installer writes it. By default the product is this one.
    /// </summary>
    public class WindowsRegistryAddRemovePrograms
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal const string UninstallKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private readonly string msiProductId;

        public WindowsRegistryAddRemovePrograms()
            : this(Branding.MsiProductId)
        {
        }

        /// <param name="msiProductId">The product code without braces.</param>
        public WindowsRegistryAddRemovePrograms(string msiProductId)
        {
            this.msiProductId = msiProductId;
        }

        /// <returns>Null when the product has no entry or the entry no DisplayVersion.</returns>
        public string ReadDisplayVersionAsString()
        {
            string result;

            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var key = baseKey.OpenSubKey(UninstallKeyName + @"\{" + msiProductId + "}"))
            {
                result = key?.GetValue("DisplayVersion")?.ToString();
            }

            Logger.Debug($"<< '{msiProductId}' result '{result}'");
            return result;
        }

        /// <returns>Null when there is no DisplayVersion or it is not a version.</returns>
        public Version ReadDisplayVersionAsVersion()
        {
            return Version.TryParse(ReadDisplayVersionAsString(), out var version) ? version : null;
        }
    }
}
