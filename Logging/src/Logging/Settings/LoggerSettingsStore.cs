/*
 * Load and Save both take their path from GetFilePath and share one XmlSerializer. Load turns
 * read, access and XML errors into default settings, while Save lets every failure reach its
 * caller.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using BrandingNS;

namespace Logging.Settings
{
    /// <summary>
    /// Reads and writes DATADIR\Config\loggersettings.xml. Processes read it when their loggers
    /// start. A missing or garbled file gives the defaults, as the logger can't log about itself.
    /// </summary>
    public class LoggerSettingsStore
    {
        /// <summary>
        /// Building an XmlSerializer generates code for the type, which is costly, so one instance
        /// is built per process.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(LoggerSettings));

        public LoggerSettings Load()
        {
            var filePath = GetFilePath();
            try
            {
                using (var stream = File.OpenRead(filePath))
                {
                    return (LoggerSettings)Serializer.Deserialize(stream);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException || ex is XmlException)
            {
                // Exceptions of any other type still propagate to the caller.
                return new LoggerSettings();
            }
        }

        public void Save(LoggerSettings loggerSettings)
        {
            var filePath = GetFilePath();
            // CreateDirectory does nothing when the folder exists, so the first save on a new
            // machine doesn't fail.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            // File.Create truncates an existing file, so a shorter document leaves no tail of the
            // old one behind.
            using (var stream = File.Create(filePath))
            {
                Serializer.Serialize(stream, loggerSettings);
            }
        }

        private string GetFilePath()
        {
            return Path.Combine(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR_Config), ProductFileName.LoggersettingsXml);
        }
    }
}
