/*
 * Background loop that waits three minutes and then calls
 * TroubleshooterCaller.DisableVerboseLog_IfTimeIntervalHasPassed about once a day, until the
 * shared cancellation token is signalled. Sleeps go through CancellableSleep with that token, so
 * cancellation is seen during the long waits. An exception from the loop is logged, and the thread
 * then polls the token every 250 ms instead of returning, so it ends only once a stop has been
 * requested. An exception outside that inner block is logged and the thread returns.
 */
using System;
using System.Reflection;
using System.Threading;
using Common.ProductExecutable;
using Common.Thread;
using Logging.Api;

namespace OpManager
{
    public class Troubleshooter_DisableVerboseLog_PluginThread
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly CancellationToken cancellationToken;

        public Troubleshooter_DisableVerboseLog_PluginThread(CancellationToken cancellationToken)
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
                        // Whether verbose logging is actually disabled is decided inside
                        // TroubleshooterCaller; this loop only sets the daily pace.
                        new TroubleshooterCaller().DisableVerboseLog_IfTimeIntervalHasPassed();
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
                    System.Threading.Thread.Sleep(250);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("[AcknowledgedException] Main function of thread " + System.Threading.Thread.CurrentThread.Name + ". We are not allowed to throw exceptions towards other threads.", ex);
            }

            Logger.Debug("<<");
        }
    }
}
