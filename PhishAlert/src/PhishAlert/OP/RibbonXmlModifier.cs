/*
 * Rewrites ribbon XML so that one built-in tab, picked by its idMso, is always shown. The tab's
 * getVisible callback attribute is removed and visible="true" is set. The XML is parsed, edited
 * and serialised again, and any failure is logged and yields an empty string.
 */
namespace PhishAlert.OP
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using Logging.Api;

    internal class RibbonXmlModifier
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string SetTabVisible(string xml, string tabName)
        {
            try
            {
                // Null characters are removed first, because XElement.Parse rejects them as
                // invalid XML.
                var document = XElement.Parse(xml.Replace("\0", string.Empty));
                // Only the first matching tab is changed, and only if it has getVisible; if no tab
                // matches, the XML comes back unchanged apart from formatting.
                var tab = document.Descendants().Where(e =>
                    e.Name.LocalName == "tab" && (e.Attribute("getVisible") != null) &&
                    e.Attribute("idMso") != null && e.Attribute("idMso").Value == tabName
                ).FirstOrDefault();

                if (tab != null)
                {
                    tab.Attribute("getVisible").Remove();
                    tab.SetAttributeValue("visible", "true");
                }

                return document.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return string.Empty;
        }
    }
}
