/*
 * Windows service host for two plugin threads, the verbose-log troubleshooter and the autoupdater,
 * which share one CancellationTokenSource created in StartPlugins. StopPlugins cancels that
 * source, starts a watchdog task and then calls EndStop on each starter. OnStop sets
 * serviceStopSucceeded afterwards, even if stopping throws. The watchdog polls that flag, and if
 * the stop has not finished within about 60 seconds, it writes a memory dump and kills the
 * process, so a hung plugin cannot stall the service stop for good.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Logging.Api;
using Logging.MemoryDump;

namespace OpManager
{
    public partial class Service1 : ServiceBase
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Service1()
        {
            InitializeComponent();

            ServiceName = "poeopmanager";
        }

        protected override void OnStart(string[] args)
        {
            Logger.Debug(">>");

            StartPlugins();

            Logger.Debug("<<");
        }

        public void StartPlugins()
        {
            Logger.Debug(">>");

            // Both starters receive this same token, so one Cancel in StopPlugins signals both
            // threads.
            stopPlugins_cancellationTokenSource = new CancellationTokenSource();

            troubleshooter_DisableVerboseLogIfNeededThreadStarter = new Troubleshooter_DisableVerboseLog_PluginThreadStarter(stopPlugins_cancellationTokenSource.Token);
            troubleshooter_DisableVerboseLogIfNeededThreadStarter.Start(null);

            autoupdatePluginThreadStarter = new AutoupdatePluginThreadStarter(stopPlugins_cancellationTokenSource.Token);
            autoupdatePluginThreadStarter.Start(null);
            
            Logger.Debug("<<");
        }
        
        protected override void OnStop()
        {
            Logger.Debug(">>");

            try
            {
                StopPlugins();
            }
            finally
            {
                serviceStopSucceeded = true;
            }

            Logger.Debug("<<");
        }

        public void StopPlugins()
        {
            Logger.Debug(">>");

            // A StopPlugins call before StartPlugins has nothing to cancel, so it returns without
            // starting the watchdog.
            if (stopPlugins_cancellationTokenSource == null)
            {
                return;
            }
            stopPlugins_cancellationTokenSource.Cancel();

            // The watchdog starts before the EndStop calls below, so its 60-second limit covers
            // them.
            Task.Run(() => OnWindowsServiceStop_KillSelfIfNeeded_ThreadFunc());
            Thread.Sleep(1000);  // Give time to the OnWindowsServiceStop_KillSelfIfNeeded thread to be executed, and the function to start.
            
            if (troubleshooter_DisableVerboseLogIfNeededThreadStarter != null)
            {
                troubleshooter_DisableVerboseLogIfNeededThreadStarter.EndStop();
            }

            if (autoupdatePluginThreadStarter != null)
            {
                autoupdatePluginThreadStarter.EndStop();
            }
            
            Logger.Debug("<<");
        }

        private void OnWindowsServiceStop_KillSelfIfNeeded_ThreadFunc()
        {
            Logger.Debug(">>");

            try
            {
                var timeThreadStarts = System.DateTime.Now;
                
                while (true)
                {
                    Thread.Sleep(500);
                    if (serviceStopSucceeded)
                    {
                        break;
                    }
                    var timeSpan = System.DateTime.Now - timeThreadStarts;
                    // For example, about 120 polls of 500 ms reach 60 seconds and end the loop
                    // with the flag still false.
                    if (timeSpan.TotalSeconds >= 60)
                    {
                        break;
                    }
                }

                // serviceStopSucceeded is set only in OnStop, so a StopPlugins call made outside
                // OnStop always ends here after 60 seconds with a dump and a kill.
                if (serviceStopSucceeded == false)
                {
                    Logger.Warning("The Windows service did not stop in due time. Killing the current process.");

                    // Suicide
                    new ProcessMemoryDumper().CreateMemoryDump(0);
                    Process.GetCurrentProcess().Kill();
                }
                else
                {
                    Logger.Information("The Windows service has stopped in due time.");
                }
            }
            catch (Exception error)
            {
                Logger.Error("[AcknowledgedException] Main function of thread " + Thread.CurrentThread.Name + ". We are not allowed to throw exceptions towards other threads.", error);
            }

            Logger.Debug("<<");
        }

        private CancellationTokenSource stopPlugins_cancellationTokenSource = null;

        private Troubleshooter_DisableVerboseLog_PluginThreadStarter troubleshooter_DisableVerboseLogIfNeededThreadStarter = null;

        private AutoupdatePluginThreadStarter autoupdatePluginThreadStarter = null;

        /// <summary>
        /// Set once by OnStop and polled by the watchdog task every 500 ms.
        /// </summary>
        private bool serviceStopSucceeded = false;

    }
}
