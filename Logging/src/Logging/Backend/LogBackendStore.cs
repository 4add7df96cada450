using BrandingNS;

namespace Logging.Backend
{
    /// <summary>
    /// The folder that LoggerFactory writes the log files into, one per process. A program sets it
    /// before it asks for its first logger; until then it is DATADIR\DebugLogs.
    /// </summary>
    public class LogBackendStore
    {
        private static string directory;

        public void SetDirectory(string directoryPath)
        {
            directory = directoryPath;
        }

        public string GetDirectory()
        {
            return directory ?? new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR_DebugLogs);
        }
    }
}
