namespace InstallerHandler.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("InstallerHandler.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to An older version of {0} is installed. It has to be removed before this version can be installed..
        /// </summary>
        internal static string ID_UserDoesNotWantUpgrade {
            get {
                return ResourceManager.GetString("ID_UserDoesNotWantUpgrade", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} needs Outlook 2013 or newer. This computer has Outlook {1}..
        /// </summary>
        internal static string ID_Error_OldVersionOfOutlook {
            get {
                return ResourceManager.GetString("ID_Error_OldVersionOfOutlook", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The installation of {0} failed: the installer has to run as an administrator..
        /// </summary>
        internal static string ID_InstallationFailed_NotElevatedAsAdmin {
            get {
                return ResourceManager.GetString("ID_InstallationFailed_NotElevatedAsAdmin", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} needs at least 2 GiB of memory. This computer has {1:0.#} GiB ({2} bytes)..
        /// </summary>
        internal static string ID_Error_RamSize {
            get {
                return ResourceManager.GetString("ID_Error_RamSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to There is not enough free disk space on {0}. At least 1 GiB is needed..
        /// </summary>
        internal static string ID_Error_NotEnoughFreeDiskSpace {
            get {
                return ResourceManager.GetString("ID_Error_NotEnoughFreeDiskSpace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to @echo off.
        /// </summary>
        internal static string DeleteDotnetinstallerDebugLog {
            get {
                return ResourceManager.GetString("DeleteDotnetinstallerDebugLog", resourceCulture);
            }
        }
    }
}
