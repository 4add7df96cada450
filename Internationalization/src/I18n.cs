/*
 * Works out one language ID per instance and returns text for a StringID from the translation XML,
 * with English as the base. The parameterless constructor starts from the current culture, and the
 * ini-file value overrides it. A language ID passed to the string constructor overrides the
 * ini-file value instead. Get fetches the English text first and replaces it with the chosen
 * language's text when that text exists.
 */
using Common.TextFile;
using Logging.Api;
using System;
using System.Reflection;

namespace Internationalization
{
    public class I18n
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Get the languageID if it was defined in the Product_Override.ini file
        private static readonly string LanguageIDFromIniFile = new LanguageIDComputer().GetLanguageIDFromIniFile();

        private readonly TranslatedStringsXml translatedStringsXml;

        private readonly string languageID;

        public I18n()
            : this(new LanguageIDComputer().GetLanguageIDFromOutlook(), false)
        {
        }

        public I18n(string languageID)
            : this(languageID, true)
        {
        }

        internal I18n(string languageID, bool wasLanguageIDProvided)
        {
            this.translatedStringsXml = new TranslatedStringsXml();

            // The stored ID is not the raw argument. Apart from "x-test", it is narrowed by
            // GetLanguageIDAvailableInXml, so "de-DE" becomes "de" and "fr-FR" becomes "en".
            this.languageID = this.GetActualLanguageID(languageID, wasLanguageIDProvided);
        }

        private string GetActualLanguageID(string languageID, bool wasLanguageIDProvided)
        {
            // If the languageID was defined into the Product_Override.ini file, then use it instead of Outlook languageID (unless it was provided as an argument)
            if (!string.IsNullOrEmpty(LanguageIDFromIniFile) && !wasLanguageIDProvided)
            {
                languageID = LanguageIDFromIniFile;
            }

            // "x-test" skips the narrowing, so Get can put "XX" in front of each English string,
            // turning "OK" into "XXOK".
            if (languageID == "x-test")
            {
                return languageID;
            }

            return new LanguageIDComputer().GetLanguageIDAvailableInXml(this.translatedStringsXml.GetListOfLanguageID(), languageID);
        }

        internal string GetLanguageID()
        {
            return this.languageID;
        }

        public string Get(StringID stringID)
        {
            string translatedString = string.Empty;
            // Exceptions are logged, not rethrown. The result is then the last value assigned:
            // empty only if the first lookup threw, and null if English has no entry.
            try
            {
                translatedString = this.translatedStringsXml.GetTranslatedString("en", stringID.ToString());
                // If the English entry is missing, no prefix is added, and the else branch then
                // looks up the string under "x-test".
                if (this.languageID == "x-test" && !string.IsNullOrEmpty(translatedString))
                {
                    translatedString = "XX" + translatedString;
                }
                else if (this.languageID != LanguageID.en.ToString())
                {
                    // Only IDs other than "en" reach this second lookup.
                    string translatedStringInLanguage = this.translatedStringsXml.GetTranslatedString(this.languageID, stringID.ToString());

                    // A missing translation keeps the English text, and the gap is logged.
                    if (string.IsNullOrEmpty(translatedStringInLanguage))
                    {
                        Logger.Error(string.Format("StringID {0} languageID {1} is not translated.", stringID, this.languageID));
                    }
                    else
                    {
                        translatedString = translatedStringInLanguage;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return translatedString;
        }
    }
}
