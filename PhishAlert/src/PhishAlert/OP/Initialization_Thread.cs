/*
 * Runs one background task: it waits up to 60 seconds in a sleep that the cancellation token can
 * cut short, then calls ApiCall_Improve_AndSave on a new settings saver. Every failure is logged
 * and none is rethrown.
 */
using System;
using System.Reflection;
using System.Threading;

using Common.Thread;
using Logging.Api;

namespace PhishAlert.OP
{
    public class Initialization_Thread
    {
        public Initialization_Thread(CancellationToken cancellationToken)
        {
            this.cancellationToken = cancellationToken;
        }

        public void ThreadFunc()
        {
            Logger.Debug(">>");
            try
            {
                // The inner catch logs failures of the wait or the API call. The outer catch holds
                // anything thrown by the inner handler itself, such as the logger, because an
                // unhandled exception on a thread ends the .NET process.
                try
                {
                    const int nbrOfSecMaxForSpecialOperation = 60;
                    new CancellableSleep(cancellationToken).Sleep(TimeSpan.FromSeconds(nbrOfSecMaxForSpecialOperation), 100);
                    new ApiCall_AddinInitialized_PhishAlertSetting_Saver().ApiCall_Improve_AndSave();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }
            catch (Exception ex2)
            {
                Logger.Error("[AcknowledgedException] Main function of thread " + Thread.CurrentThread.Name + ". We are not allowed to throw exceptions towards other threads.", ex2);
            }
            Logger.Debug("<<");
        }

        /// <summary>
        /// Captured at construction and used only to make the initial wait cancellable.
        /// </summary>
        private readonly CancellationToken cancellationToken;
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
