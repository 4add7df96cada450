/*
 * Returns a per-machine GUID kept in one fixed registry value, creating and writing a new GUID
 * when the value is absent or does not parse as a GUID. Get always reads the value back after the
 * create-or-read step and throws InvalidOperationException if the stored text does not parse or
 * differs from the GUID it is about to return. Callers therefore only receive a GUID that the
 * registry holds. CreateComputerUuidAndStoreItIfNeeded runs the same path and discards the result.
 */
using System;
using System.Reflection;
using Common.WindowsRegistry;
using Logging.Api;
using Microsoft.Win32;

namespace Common.ComputerUuid
{
    // see https://stackoverflow.com/questions/12112469/hardware-id-of-a-machine

    public class ComputerUuidStorageInWindowsRegistry
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string RegistryKeyName = @"Software\Classes\kb4cuuid.1\CLSID";
        private const string RegistryValueName = "kb4cuuid";

        public System.Guid Get()
        {
            // Empty is only a starting value: every branch below replaces it or ends in an
            // exception.
            var result = System.Guid.Empty;

            var registryValue = new RegistryValue(RegistryView.Default);
            if (registryValue.Exists(RegistryKeyName, RegistryValueName))
            {
                var actualValueRead = registryValue.Read(RegistryKeyName, RegistryValueName);

                // On failure TryParse leaves result as Empty, so it is replaced right away; a
                // corrupt stored text such as "abc" is overwritten and logged rather than
                // returned.
                if (!System.Guid.TryParse(actualValueRead, out result))
                {
                    result = MakeNewComputerUuid();
                    registryValue.Write(RegistryKeyName, RegistryValueName, result.ToString());

                    Logger.Error($"In '{RegistryKeyName}\\{RegistryValueName}' the value stored is '{actualValueRead}'. This is not a valid GUID. Created new GUID '{result}' and stored it in the Windows registry.");
                }
            }
            else
            {
                result = MakeNewComputerUuid();
                registryValue.Write(RegistryKeyName, RegistryValueName, result.ToString());

                Logger.Information($"Created new GUID '{result}' and stored it in the Windows registry.");
            }

            // sanity check
            var actualValue = registryValue.Read(RegistryKeyName, RegistryValueName);
            if (!System.Guid.TryParse(actualValue, out System.Guid actual) || result != actual)
            {
                var message = $"In the registry the actual value is '{actualValue}' and the expected value is '{result}'.";
                Logger.Error(message);
                throw new InvalidOperationException(message);
            }

            Logger.Debug($"<< Windows Registry value '{RegistryKeyName}\\{RegistryValueName}' has value '{result}'. Result {result}.");

            return result;
        }

        public void CreateComputerUuidAndStoreItIfNeeded()
        {
            Get();
        }

        private System.Guid MakeNewComputerUuid()
        {
            return System.Guid.NewGuid();
        }
    }
}
