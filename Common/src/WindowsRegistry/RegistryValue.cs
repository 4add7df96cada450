using System.Reflection;
using Logging.Api;
using Microsoft.Win32;

namespace Common.WindowsRegistry
{
    /// <summary>
    /// String values under HKEY_CURRENT_USER, so each value belongs to the account the process runs
    /// as. Key names are relative to the hive, e.g. @"Software\Classes\...".
    /// </summary>
    public class RegistryValue
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly RegistryView registryView;

        public RegistryValue(RegistryView registryView)
        {
            this.registryView = registryView;
        }

        public bool Exists(string keyName, string valueName)
        {
            return Read(keyName, valueName) != null;
        }

        /// <returns>Null when the key or the value is missing.</returns>
        public string Read(string keyName, string valueName)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, registryView))
            using (var key = baseKey.OpenSubKey(keyName))
            {
                return key?.GetValue(valueName)?.ToString();
            }
        }

        /// <summary>
        /// Creates the key when it is missing.
        /// </summary>
        public void Write(string keyName, string valueName, string value)
        {
            Logger.Debug($">> '{keyName}\\{valueName}' '{value}'");

            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, registryView))
            using (var key = baseKey.CreateSubKey(keyName))
            {
                key.SetValue(valueName, value, RegistryValueKind.String);
            }

            Logger.Debug("<<");
        }
    }
}
