/*
 * Ends the current process if it is still running after a given number of milliseconds. Start
 * launches a thread that polls every 250 ms until the time is up or the token is cancelled. Stop
 * cancels the token and joins the thread, and Dispose releases the token source, so Stop has to
 * come before Dispose.
 */
using System;
using System.Reflection;
using System.Threading;
using Logging.Api;

namespace InstallerHelper
{
    internal class Watchdog_SelfKiller : IDisposable
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly int countOfMillisecondsThisProcessIsAllowedToRun;
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private Thread thread;

        public Watchdog_SelfKiller(int countOfMillisecondsThisProcessIsAllowedToRun)
        {
            this.countOfMillisecondsThisProcessIsAllowedToRun = countOfMillisecondsThisProcessIsAllowedToRun;
        }

        public void Dispose()
        {
            this.cancellationTokenSource.Dispose();
        }

        public void Start()
        {
            this.thread = new Thread(this.ThreadMain);
            this.thread.Start(this.cancellationTokenSource.Token);
        }

        public void Stop()
        {
            this.cancellationTokenSource.Cancel();

            if (this.thread != null)
            {
                this.thread.Join();
            }
        }

        private void ThreadMain(object obj)
        {
            CancellationToken cancellationToken = (CancellationToken)obj;
            DateTime dateTimeStart = DateTime.Now;

            // Because of the 250 ms polling, Join in Stop waits at most about 250 ms. E.g. with
            // 300000 ms the loop runs about 1200 times.
            while ((DateTime.Now - dateTimeStart).TotalMilliseconds < this.countOfMillisecondsThisProcessIsAllowedToRun && !cancellationToken.IsCancellationRequested)
            {
                Thread.Sleep(250);
            }

            // Both conditions are checked again, so a cancel that arrives right at the deadline
            // does not kill the process.
            if ((DateTime.Now - dateTimeStart).TotalMilliseconds >= this.countOfMillisecondsThisProcessIsAllowedToRun && !cancellationToken.IsCancellationRequested)
            {
                Logger.Error($"The countOfMillisecondsThisProcessIsAllowedToRun {this.countOfMillisecondsThisProcessIsAllowedToRun} have passed. Killing this process.");
                // Environment.Exit ends the whole process with exit code -1, not just this thread.
                Environment.Exit(-1);
            }
        }
    }
}
