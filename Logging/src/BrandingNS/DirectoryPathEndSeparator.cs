/*
 * Strips all trailing primary and alternate directory separators from a path, so a path ending in
 * two separators ends with none.
 */
using System.IO;

namespace BrandingNS
{
    internal class DirectoryPathEndSeparator
    {
        public static string TrimEnd(string directoryPath)
        {
            return directoryPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
