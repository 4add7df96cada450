using System;
using System.Reflection;
using Logging.Api;
using Microsoft.Win32;

namespace Common.WindowsRegistry
{
    /// <summary>
    /// Finds an MSI product by the name that Add/Remove Programs shows, for products whose product
    /// code this one does not know, such as the previous generation.
    /// </summary>
    public class WindowsRegistryAddRemovePrograms_ByDisplayName
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <returns>The product code without braces of the first MSI entry with exactly this
        /// DisplayName; empty when there is none.</returns>
        public string GetMsiProductID_OfProductWithDisplayName(string displayName)
        {
            var result = string.Empty;

            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var uninstallKey = baseKey.OpenSubKey(WindowsRegistryAddRemovePrograms.UninstallKeyName))
            {
                foreach (var subKeyName in uninstallKey?.GetSubKeyNames() ?? new string[0])
                {
                    // Only MSI products are named by their product code.
                    if (!Guid.TryParse(subKeyName, out _))
                    {
                        continue;
                    }

                    using (var subKey = uninstallKey.OpenSubKey(subKeyName))
                    {
                        if (subKey?.GetValue("DisplayName")?.ToString() == displayName)
                        {
                            result = subKeyName.Trim('{', '}');
                            break;
                        }
                    }
                }
            }

            Logger.Debug($"<< '{displayName}' result '{result}'");
            return result;
        }
    }
}
