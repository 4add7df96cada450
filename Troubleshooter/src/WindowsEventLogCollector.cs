/*
 * Copies product-related events from the Application and System Windows event logs into
 * EventLogs\Application.txt and EventLogs\System.txt under the report directory. Each event is
 * read as XML and lowercased only for matching. It is kept if it contains the company name, the
 * product name or "poeopmanager". Up to 1000 matching events per log are appended in their
 * original case, each followed by a newline. Failures are logged and not thrown; if the
 * Application log fails, the System log is not collected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using Logging.Api;
using BrandingNS;

namespace Troubleshooter.Product
{
    [ExcludeFromCodeCoverage]
    internal class WindowsEventLogCollector
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by Collect, so CollectOneEventLog relies on Collect having run first.
        /// </summary>
        string directoryPath;

        readonly string troubleshooterReportDirectoryPath;

        public WindowsEventLogCollector(string troubleshooterReportDirectoryPath)
        {
            this.troubleshooterReportDirectoryPath = troubleshooterReportDirectoryPath;
        }

        public void Collect()
        {
            try
            {
                directoryPath = Path.Combine(troubleshooterReportDirectoryPath, "EventLogs");
                Directory.CreateDirectory(directoryPath);

                CollectOneEventLog("Application");
                CollectOneEventLog("System");
            }
            catch (Exception exceptionRateIsVerySmall)
            {
                Logger.Error("The functionality to collect Windows Event Log events is not essential.", exceptionRateIsVerySmall);
            }
        }

        void CollectOneEventLog(string eventLogName)
        {
            List<string> stringsToFindLowercase = GetStringsToFindLowercase();
            string filePath = Path.Combine(directoryPath, eventLogName + ".txt");

            // FilterEvents is lazy: the reader opens only when WriteToFile enumerates it. Each
            // event is appended as soon as it is read, so a rerun adds to any existing file.
            WriteToFile(filePath, FilterEvents(eventLogName, stringsToFindLowercase, count: 1000));
        }

        private void WriteToFile(string filePath, IEnumerable<string> eventsAsXml)
        {
            foreach (var oneEvent in eventsAsXml)
            {
                File.AppendAllText(filePath, oneEvent);
                File.AppendAllText(filePath, Environment.NewLine);
            }
        }

        private IEnumerable<string> FilterEvents(string eventLogName, List<string> stringsToFindLowercase, int count)
        {
            int countOfEventsUpToNow = 0;

            // ReverseDirection is left at its default, so events are read oldest first and the
            // limit keeps the earliest 1000 matches.
            EventLogQuery eventsQuery = new EventLogQuery(eventLogName, PathType.LogName);

            // The reader is disposed when the enumeration ends, whether it runs to the last event
            // or stops at the limit.
            using (EventLogReader logReader = new EventLogReader(eventsQuery))
            {
                for (EventRecord eventInstance = logReader.ReadEvent(); eventInstance != null; eventInstance = logReader.ReadEvent())
                {
                    // With a count of 1000, the 1000th match is yielded, and the loop ends on the
                    // next event it reads.
                    if (countOfEventsUpToNow >= count)
                    {
                        break;
                    }

                    string eventAsXml = eventInstance.ToXml();

                    // The search terms are lowercased in GetStringsToFindLowercase, so lowercasing
                    // the XML here makes the match case-insensitive.
                    if (eventAsXml.ToLowerInvariant().ContainsMultiple(stringsToFindLowercase))
                    {
                        countOfEventsUpToNow++;
                        yield return eventAsXml;
                    }
                }
            }
        }

        List<string> GetStringsToFindLowercase()
        {
            var retVal = new List<string>
            {
                Branding.CompanyName.ToLowerInvariant(),
                Branding.ProductName_Normal.ToLowerInvariant()
            };

            // The name has no extension, so this only lowercases "poeopmanager".
            retVal.Add(Path.GetFileNameWithoutExtension("poeopmanager").ToLowerInvariant());

            return retVal;
        }
    }
}
