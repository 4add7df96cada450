using System;
using System.IO;

namespace Logging.Shared
{
    /// <summary>
    /// The folder that this assembly was loaded from, ending in a separator. Every product assembly
    /// lies in the same folder, so this is the folder of the calling module too.
    /// </summary>
    public class DirectoryOfThisModule
    {
        public string GetDirectoryOfThisModule()
        {
            // CodeBase, not Location: a shadow copy's Location is a cache folder, not the module's.
            var filePath = new Uri(typeof(DirectoryOfThisModule).Assembly.CodeBase).LocalPath;
            return Path.GetDirectoryName(filePath) + Path.DirectorySeparatorChar;
        }
    }
}
