/*
 * Treats the product as installed when WindowsRegistryAddRemovePrograms yields a display version.
 */
using Logging.Api;

using Common.WindowsRegistry;

namespace Common.Msi
{
    public class MsiIsInstalledDetector
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsOurProductInstalled()
        {
            bool result = false;

            string displayVersionAsString = new WindowsRegistryAddRemovePrograms().ReadDisplayVersionAsString();
            // A null or empty version counts as not installed.
            result = ! string.IsNullOrEmpty(displayVersionAsString);

            Logger.Debug($"<< displayVersionAsString '{displayVersionAsString}' result '{result}'");

            return result;
        }
    }
}
