/*
 * Detects Outlook through its COM registration and reads its major version. IsOutlookInstalled
 * first asks for the version-independent ProgID. If that fails, it scans the subkey names under
 * HKCU Software\Microsoft\Office, takes the highest numeric one, and asks for the versioned
 * ProgID. GetOutlookVersion_Major runs that check first, then takes the text after the last dot of
 * the CurVer default value under HKCR.
 */
using Microsoft.Win32;
using System;
using System.Globalization;

namespace Common.Outlook
{
    public class OutlookDetection
    {
        public bool IsOutlookInstalled()
        {
            Type type = null;
            try
            {
                type = Type.GetTypeFromProgID("Outlook.Application", false);
            }
            catch (NotImplementedException)
            {
                // A runtime without COM (Mono) throws where .NET Framework returns null for a
                // ProgID that is not registered.
            }

            if (type == null)
            {
                RegistryKey version_Key = null;

                try
                {
                    version_Key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office", false);
                    if (version_Key != null)
                    {
                        double max_version = 0;
                        double version = 0;
                        string[] subKeys = version_Key.GetSubKeyNames();
                        for (int i = 0; i < subKeys.Length; ++i)
                        {
                            version = 0;
                            try
                            {
                                // A name that does not parse as an en-US number stays 0 and so
                                // never becomes max_version; "16.0" parses to 16.
                                version = Convert.ToDouble(subKeys[i], CultureInfo.CreateSpecificCulture("en-US").NumberFormat);
                            }
                            catch
                            {
                            }
                            if (version > max_version)
                            {
                                max_version = version;
                            }
                        }
                        version_Key.Close();
                        if (max_version != 0)
                        {
                            // ToString uses the current culture, so a comma separator is turned
                            // back into a dot; 16.0 prints as "16", giving Outlook.Application.16,
                            // and 12.5 under a comma culture gives Outlook.Application.12.5.
                            type = Type.GetTypeFromProgID("Outlook.Application." + max_version.ToString().Replace(",", "."), false);
                        }
                    }
                }
                catch
                {
                    // Any registry error leaves type null, so the method reports that Outlook is
                    // not installed.
                    if (version_Key != null)
                    {
                        version_Key.Close();
                    }
                }
            }
            return (type != null);
        }

        public string GetOutlookVersion_Major()
        {
            string major_version = null;
            // Null tells the caller that Outlook was not detected at all.
            if (! IsOutlookInstalled())
            {
                return major_version;
            }

            // Fallback kept when the CurVer key is missing, its value has no dot, or reading it
            // throws.
            major_version = "9";
            try
            {
                using (RegistryKey programID_Key = Registry.ClassesRoot.OpenSubKey("Outlook.Application\\CurVer", false))
                {
                    if (programID_Key != null)
                    {
                        // A missing default value falls back to "Outlook.Application.9"; a value
                        // such as "Outlook.Application.16" yields "16" after the last dot.
                        string current_version= programID_Key.GetValue(string.Empty, "Outlook.Application.9").ToString();
                        programID_Key.Close();
                        int last_Point_index = current_version.LastIndexOf(".");
                        if (last_Point_index >= 0)
                        {
                            major_version = current_version.Remove(0, last_Point_index + 1);
                        }
                    }
                }
            }
            catch
            {                
            }
            return major_version;
        }
    }
}
