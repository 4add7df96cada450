/*
 * Decides whether an install must stop because a product with the same display name is already
 * registered for uninstall in the 32-bit registry view. Do_ShouldInstallerStop walks the Uninstall
 * subkeys, compares each DisplayName against the list from GetNamesOfIncompatibleProducts, and
 * passes the first match's name and DisplayVersion to
 * SameProductAlreadyInstalled_ShouldInstallerStop, which compares versions and builds the message
 * shown to the user. The name and version given to the constructor are the only state, and all
 * three methods read it.
 */
using Logging.Api;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using static System.Reflection.MethodBase;
using Logging.Shared;
using Logging.OP;

namespace CAWithoutDependencies
{
    class StopInstallIfProductInstalled
    {
        static readonly ILogger Logger = LoggerFactory.GetLogger(GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Matched against DisplayName and also quoted in the error messages; the version must
        /// parse with Version.TryParse, which needs at least major.minor, or every match is
        /// reported as an invalid version.
        /// </summary>
        readonly string currentProductName;
        readonly string currentProductVersion;

        public StopInstallIfProductInstalled(string currentProductName, string currentProductVersion)
        {
            this.currentProductName = currentProductName;
            this.currentProductVersion = currentProductVersion;
        }

        public BoolAndErrorMessage Do_ShouldInstallerStop()
        {
            Logger.Debug(">> '" + currentProductName + "' '" + currentProductVersion + "'");

            // If no matching entry is found, or the Uninstall key cannot be opened, this newly
            // built result is returned unchanged.
            var boolAndErrorMessage = new BoolAndErrorMessage();

            var arrayOfIncompatibleRelatedProduct_displayName = GetNamesOfIncompatibleProducts();

            //we need to inspect "HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"
            //for value "DisplayName", and check if it contains something from the names of incompatible products
            //if it does we stop install, because product is incompatible

            //on x64 OS the search of LocalMachine registry would not search whole registry,
            //so we need to explicitly specify the hive and the view
            //we want to open RegistryHive.LocalMachine, RegistryView.Registry32
            using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var key = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                if (key != null)
                {
                    foreach (string subkey_Name in key.GetSubKeyNames())
                    {
                        using (var subkey = key.OpenSubKey(subkey_Name))
                        {
                            string subkey_DisplayName = subkey.GetValue("DisplayName")?.ToString();

                            if (string.IsNullOrWhiteSpace(subkey_DisplayName)) continue;

                            // The comparison is on the whole name ignoring case, not a substring
                            // search; only the first matching subkey is judged, because the loop
                            // breaks after it.
                            if (subkey_DisplayName.EqualsCaseInsensitivelyMultiple(arrayOfIncompatibleRelatedProduct_displayName))
                            {
                                // A missing DisplayVersion gives null here, and null then fails
                                // parsing in the version check.
                                string subkey_DisplayVersion = subkey.GetValue("DisplayVersion")?.ToString();
                                boolAndErrorMessage = SameProductAlreadyInstalled_ShouldInstallerStop(subkey_DisplayName, subkey_DisplayVersion);

                                break;
                            }
                        }
                    }
                }
            }

            Logger.Debug("<< " + boolAndErrorMessage.ToStringForLogging());
            return boolAndErrorMessage;
        }

        /// <summary>
        /// A one-item list holding the current product name, so only an earlier install of this
        /// same product stops the installer.
        /// </summary>
        List<string> GetNamesOfIncompatibleProducts()
        {
            return new List<string> { currentProductName };
        }

        /// <summary>
        /// Every branch sets Bool to true, so any match found stops the install, and the branches
        /// differ only in the message. Versions compare component by component: installed 1.9
        /// against current 2.0.1 takes the no-upgrade branch, 2.0.1 against 2.0.1 takes the
        /// same-version branch, and 2.1 against 2.0.1 takes the downgrade branch.
        /// </summary>
        BoolAndErrorMessage SameProductAlreadyInstalled_ShouldInstallerStop(string displayNameAsString, string displayVersionAsString)
        {
            var boolAndErrorMessage = new BoolAndErrorMessage();

            // If either version fails to parse, for example a single number such as "5" with no
            // minor part, the install stops rather than guessing an order.
            if (!Version.TryParse(currentProductVersion, out Version currentProductVersionVersion) || !Version.TryParse(displayVersionAsString, out Version displayVersionAsString_version))
            {
                var errorMessage = "Installation failed. Please uninstall '" + displayNameAsString + " " + displayVersionAsString + "' and then try again."
                    + System.Environment.NewLine + System.Environment.NewLine + "Details: '" + currentProductVersion + "' or '" + displayVersionAsString + "' is not a valid version."
                    ;

                boolAndErrorMessage.Bool = true;
                boolAndErrorMessage.ErrorMessage = errorMessage;
            }
            else if (displayVersionAsString_version < currentProductVersionVersion)
            {
                var errorMessage = "Installation failed. Please uninstall '" + displayNameAsString + " " + displayVersionAsString + "' and then try again."
                    + System.Environment.NewLine + System.Environment.NewLine + "Details: we do not support upgrading from '" + displayNameAsString + " " + displayVersionAsString + "'."
                    + System.Environment.NewLine + System.Environment.NewLine + "You are installing '" + currentProductName + " " + currentProductVersion + "'."
                    ;
                boolAndErrorMessage.Bool = true;
                boolAndErrorMessage.ErrorMessage = errorMessage;
            }
            else if (displayVersionAsString_version == currentProductVersionVersion)
            {
                Logger.Information("The same product and version is already installed '" + displayNameAsString + " " + displayVersionAsString + "'.");
                var errorMessage = "Installation failed. Please uninstall '" + displayNameAsString + " " + displayVersionAsString + "' and then try again."
                    + System.Environment.NewLine + System.Environment.NewLine + "You are installing '" + currentProductName + " " + currentProductVersion + "'."
                    ;
                boolAndErrorMessage.Bool = true;
                boolAndErrorMessage.ErrorMessage = errorMessage;
            }
            else
            {
                //displayVersionAsString_version > currentProductVersionVersion
                //it means current product version is lower
                var errorMessage = "You are trying to perform downgrade. '" + displayNameAsString + " " + displayVersionAsString + "' is already installed."
                    + System.Environment.NewLine + System.Environment.NewLine + "You are installing '" + currentProductName + " " + currentProductVersion + "'."
                    + " If you really want to perform downgrade, please uninstall the existing product first."
                    ;
                boolAndErrorMessage.Bool = true;
                boolAndErrorMessage.ErrorMessage = errorMessage;
            }

            Logger.Debug("<< " + boolAndErrorMessage.ToStringForLogging());
            return boolAndErrorMessage;
        }
    }
}
