/*
 * Calls the web API for add-in initialization data and turns the returned data into a
 * PhishAlertSetting. It passes that setting to the image improver and writes the result to the
 * settings store. An error result leaves the stored settings untouched, and any exception is
 * logged and swallowed, so callers never see one.
 */
using System.Reflection;
using Configuration.Store;
using Configuration.Structs;
using SelraNor.NonAutoupdate;
using SelraNor.Operational;
using Logging.Api;

namespace PhishAlert.OP
{
    using ILogger = Logging.Api.ILogger;

    public class ApiCall_AddinInitialized_PhishAlertSetting_Saver
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void ApiCall_Improve_AndSave()
        {
            Logger.Debug(">>");

            try
            {
                WebResult webResult = new ApiAccess().ApiCall(ApiAccess.ApiType.AddinInitialized);

                if (!webResult.IsError)
                {
                    // The cast throws if Data holds another type; the catch below logs that case.
                    PhishAlertSetting phishAlertSetting = new PhishAlertSetting((PabInitializeJsonStruct)webResult.Data);

                    // The setting is passed by ref, so the improver may replace the object, and
                    // the store writes whatever it holds afterwards.
                    new PhishAlertSetting_ImageImprover().ImproveImagesIfNeeded(ref phishAlertSetting);

                    new PhishAlertSettingStore().Write(phishAlertSetting);
                }
            }
            catch (System.Exception e)
            {
                // Swallowing here means a failed call or write ends the method normally, with only
                // this log entry as a trace.
                Logger.Error(e);
            }

            Logger.Debug("<<");
        }
    }
}
