using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Internationalization
{
    internal class XmlDocumentFromUtf8FileFromResourceLoader
    {
        public static XmlDocument Load(Assembly assembly, string resourceName)
        {
            XmlDocument xmlDocument = null;

            if (assembly == null)
            {
                return xmlDocument;
            }

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return xmlDocument;
                }

                // One Read call is assumed to fill the whole buffer, which needs a seekable stream
                // whose Length is known.
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                // Decoding as UTF-8 before LoadXml keeps the parse independent of any encoding
                // declared in the file; a byte-order mark is no part of the text.
                string xmlText = Encoding.UTF8.GetString(buffer).TrimStart('\uFEFF');
                xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xmlText);

                return xmlDocument;
            }
        }
    }
}
