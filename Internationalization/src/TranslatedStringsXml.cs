/*
 * Reads the embedded TranslatedStrings.xml once into a static document that every instance shares.
 * It answers XPath queries for the language list and for a single string in one language.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace Internationalization
{
    internal class TranslatedStringsXml
    {
        /// <summary>
        /// Built when the type is initialized. If the resource is absent the loader returns null,
        /// and then the queries below throw.
        /// </summary>
        private static readonly XmlDocument XmlDocument = MakeXmlDocument();

        private static XmlDocument MakeXmlDocument()
        {
            return XmlDocumentFromUtf8FileFromResourceLoader.Load(Assembly.GetExecutingAssembly(), "Internationalization.Resources.TranslatedStrings.xml");
        }

        public List<string> GetListOfLanguageID()
        {
            List<string> listOfLanguageID = new List<string>();
            XmlNodeList languageXMLNodes = XmlDocument.SelectNodes("/Data/Languages/Language/@ID");

            foreach (XmlNode languageXmlNode in languageXMLNodes)
            {
                if (languageXmlNode != null)
                {
                    listOfLanguageID.Add(languageXmlNode.InnerText);
                }
            }

            return listOfLanguageID;
        }

        public string GetTranslatedString(string languageID, string stringID)
        {
            string translatedString = null;

            // For "de" and "OK" the query is /Data/Languages/Language[@ID='de']/String[@ID='OK'].
            string xpath = "/Data/Languages/Language[@ID='" + languageID + "']/String[@ID='" + stringID + "']";
            XmlNode xmlNode = XmlDocument.SelectSingleNode(xpath);
            // A missing node and empty text both give null, so callers treat them the same way.
            if (xmlNode != null && !string.IsNullOrEmpty(xmlNode.InnerText))
            {
                translatedString = xmlNode.InnerText;
            }

            return translatedString;
        }
    }
}
