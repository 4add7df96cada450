/*
 * Keeps one process-wide PhishAlertSetting object that stays empty until LoadFromStore reads it
 * from the settings store.
 */
namespace PhishAlert
{
    using System.Reflection;
    using Configuration.Store;
    using Configuration.Structs;
    using Logging.Api;

    using ILogger = Logging.Api.ILogger;

    /// <summary>
    /// It is here for centralized place to keep the settings for the app life.
    /// </summary>
    public class PhishAlertSettingCache
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static PhishAlertSettingCache Instance => _singleton;

        /// <summary>
        /// Created by the static initializer; the private constructor makes this the only instance.
        /// </summary>
        private static PhishAlertSettingCache _singleton = new PhishAlertSettingCache();

        /// <summary>
        /// Null until LoadFromStore runs or a caller assigns it, since the setter is public.
        /// </summary>
        public PhishAlertSetting PhishAlertSetting { get; set; }

        private PhishAlertSettingCache()
        {
        }

        public void LoadFromStore()
        {
            Logger.Debug(">>");

            // Each call reads the store again and replaces the cached object rather than merging
            // into it.
            this.PhishAlertSetting = new PhishAlertSettingStore().Read();

            Logger.Debug("<<");
        }
    }
}
