/*
 * Runs the automatic-update loop on a background thread. After a three-minute cancellable delay it
 * checks, about once a day, whether the timestamp kept by RarelyRunUpdater allows an update, and
 * if so records the current time and then launches the updater process. Every wait goes through
 * CancellableSleep with the shared token, so a cancel request ends the long delays. An exception
 * in the loop is logged, and the thread then polls the token instead of returning, so it ends only
 * after a stop has been requested.
 */
using System;
using System.Reflection;
using System.Threading;
using Common.Thread;
using Logging.Api;

namespace OpManager
{
    public class AutoupdatePluginThread
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Cancellation of this token, shared with the owning service, is what lets ThreadFunc
        /// leave its loops and return normally.
        /// </summary>
        private readonly CancellationToken cancellationToken;

        public AutoupdatePluginThread(CancellationToken cancellationToken)
        {
            this.cancellationToken = cancellationToken;
        }

        public void ThreadFunc()
        {
            Logger.Debug(">>");

            try
            {
                const int sleep_millisec = 100;
                var cancellableSleep = new CancellableSleep(cancellationToken);

                try
                {
                    cancellableSleep.Sleep(TimeSpan.FromMinutes(3), sleep_millisec);

                    while (cancellationToken.IsCancellationRequested == false)
                    {
                        if (new RarelyRunUpdater().CanRunUpdater())
                        {
                            // The timestamp is written before the launch, so a launch that throws
                            // still blocks another attempt for about 23 hours.
                            new RarelyRunUpdater().Write();
                            new UpdaterExeProcessLauncher().RunUpdaterProcess();
                        }

                        cancellableSleep.Sleep(TimeSpan.FromDays(1), sleep_millisec);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("[AcknowledgedException] This thread should not terminate until it is signaled to do so.", ex);
                }

                // Wait until the cancel request arrives.
                while (cancellationToken.IsCancellationRequested == false)
                {
                    Thread.Sleep(250);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("[AcknowledgedException] Main function of thread " + Thread.CurrentThread.Name + ". We are not allowed to throw exceptions towards other threads.", ex);
            }

            Logger.Debug("<<");
        }
    }
}
