/*
 * Builds one listing line per file in the form "path; size B", adds "; " and the file version for
 * .dll and .exe files, and ends the line with a newline. For example, a 512-byte a.txt gives
 * "a.txt; 512 B". The line is used by ProductDirectories_Lister.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using Logging.Api;

namespace Troubleshooter.Product
{
    [ExcludeFromCodeCoverage]
    internal class TextLineFromFilePathComputer
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string GetTextLine(string filePath)
        {
            string retVal = filePath;

            try
            {
                FileInfo fileInfo = new FileInfo(filePath);

                string fileVersionMaybe = string.Empty;
                // The extension check is lowercased, so ".DLL" and ".Exe" count too.
                if ((filePath.ToLowerInvariant().EndsWith(".dll")) ||
                    (filePath.ToLowerInvariant().EndsWith(".exe")))
                {
                    // If FileVersion is null, the line still gets the "; " separator, with nothing
                    // after it.
                    fileVersionMaybe = "; " + FileVersionInfo.GetVersionInfo(filePath).FileVersion;
                }

                retVal = string.Format("{0}; {1} B{2}{3}", filePath, fileInfo.Length, fileVersionMaybe, Environment.NewLine);
            }
            catch (Exception exception)
            {
                // On failure the bare path is returned, still on a line of its own.
                retVal = filePath + Environment.NewLine;
                Logger.Error(exception);
            }

            return retVal;
        }

    }
}
