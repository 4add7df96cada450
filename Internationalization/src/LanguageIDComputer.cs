/*
 * Gives raw language IDs from the ini file or the culture, and maps any ID to "de" or "en".
 */
using Common.TextFile;
using System.Collections.Generic;
using System.Globalization;

namespace Internationalization
{
    public class LanguageIDComputer
    {
        /// <summary>
        /// While this is 0, the current culture name is used. A positive LCID replaces it, so 1031
        /// gives "de-DE".
        /// </summary>
        public static int LcidOfOutlook;

        public string GetLanguageIDFromIniFile()
        {
            IniFile iniFile = new IniFile(IniFilePath.ProductOverrideIni);
            return iniFile.Read(IniFile_KeyName.LanguageID);
        }

        public string GetLanguageIDFromOutlook()
        {
            string languageID = CultureInfo.CurrentCulture.Name;
            if (LcidOfOutlook > 0)
            {
                languageID = new CultureInfo(LcidOfOutlook).Name;
            }

            return languageID;
        }

        /// <summary>
        /// Only a "de" prefix changes the result: "de-AT" and "de" both give "de", and anything
        /// else, "pt-BR" included, gives "en".
        /// </summary>
        public string GetLanguageIDAvailableInXml(List<string> listOfLanguageID, string languageID)
        {
            if (languageID.StartsWith("de"))
            {
                return "de";
            }

            return "en";
        }
    }
}
