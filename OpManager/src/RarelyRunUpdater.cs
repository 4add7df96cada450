/*
 * Keeps the UTC time of the last updater launch as an RFC 3339 string in a HKEY_CURRENT_USER
 * registry value. It uses that time to allow an update only when the last one is at least 23 hours
 * old. CanRunUpdater relies on Read, and Write stores the current time.
 */
using System;
using System.Reflection;
using Common.DateTime;
using Common.WindowsRegistry;
using DotNetExt;
using Logging.Api;
using Microsoft.Win32;

namespace OpManager
{
    internal class RarelyRunUpdater
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // In HKEY_CURRENT_USER
        private const string RegistryKeyName = @"Software\Classes\kb4rru.1\CLSID";
        private const string RegistryValueName = @"poe_4BFAE272-C8B7-43E0-8061-28C3D06DEB48_UpdateTimestamp";

        public bool CanRunUpdater()
        {
            bool result = false;

            var lastUpdateTimestamp = Read();
            // A missing, unparsable or invalid-year timestamp leaves result false, and the
            // negation below turns that into permission to update.
            if (lastUpdateTimestamp.HasValue && DotNetExt.DateTime.YearValidator.IsValidYear(lastUpdateTimestamp.Value.Year))
            {
                // True means the last update is under 23 hours old; for example, a timestamp 22.5
                // hours ago gives true, which becomes false after the negation, so no update runs.
                result = (System.DateTime.UtcNow - lastUpdateTimestamp.Value).TotalHours < 23;
            }

            result = !result;

            Logger.Debug($"<< update timestamp '{lastUpdateTimestamp}' result {result}");

            return result;
        }

        /// <summary>
        /// Returns null when the value does not exist or does not parse as RFC 3339.
        /// </summary>
        public System.DateTime? Read()
        {
            System.DateTime? result = null;

            // One may also use "HKCU\xx" or "HKEY_CURRENT_USER\xx", but this function does not accept it.
            var windowsRegistry = new RegistryValue(RegistryView.Default);
            if (windowsRegistry.Exists(RegistryKeyName, RegistryValueName))
            {
                var timestampStringRfc3339Iso8601 = windowsRegistry.Read(RegistryKeyName, RegistryValueName);

                if (new Rfc3339Iso8601DateTimeConversion().TryParse(timestampStringRfc3339Iso8601, out var timestampUtc))
                {
                    result = timestampUtc;
                }
            }

            return result;
        }

        public void Write(System.DateTime utcDateTime)
        {
            var windowsRegistry = new RegistryValue(RegistryView.Default);
            windowsRegistry.Write(RegistryKeyName, RegistryValueName, new Rfc3339Iso8601DateTimeConversion().ToString(utcDateTime));

            Logger.Debug($"<< '{utcDateTime}'");
        }

        public void Write()
        {
            Write(System.DateTime.UtcNow);
        }

    }
}
