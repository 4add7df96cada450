/*
 * Appends each underscore-separated segment of remaining as a nested folder under directory, and
 * ends the result with a separator.
 */
using System.IO;

namespace BrandingNS
{
    internal class UnderscoredPathToPath
    {
        public string ConvertUnderscoredPathToPath(string directory, string remaining)
        {
            var path = directory;

            foreach (var part in remaining.Split('_'))
            {
                path = Path.Combine(path, part);
            }

            return path + Path.DirectorySeparatorChar;
        }
    }
}
