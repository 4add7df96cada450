/*
 * Builds the header of a directory block in the file listing: the path, a colon and two newlines,
 * so "D:\Data" becomes "D:\Data:" followed by a blank line.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Logging.Api;

namespace Troubleshooter.Product
{
    [ExcludeFromCodeCoverage]
    internal class TextLineFromDirectoryPathComputer
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string GetTextLine(string directoryPath)
        {
            return directoryPath + ":" + Environment.NewLine + Environment.NewLine;
        }
    }
}
