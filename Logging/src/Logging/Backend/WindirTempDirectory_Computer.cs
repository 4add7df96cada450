using System;
using System.IO;

namespace Logging.Backend
{
    /// <summary>
    /// %windir%\Temp, where the installer parts leave their logs for support to find after the
    /// product's own folders are gone.
    /// </summary>
    public class WindirTempDirectory_Computer
    {
        public string GetWindirTempDirectoryPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Temp");
        }
    }
}
