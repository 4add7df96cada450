using System;
using System.ComponentModel;
using System.Reflection;
using System.ServiceProcess;
using Common.Properties;
using Logging.Api;

namespace Common.WindowsService
{
    /// <summary>
    /// Starts and stops an installed Windows service and waits for it. Best effort: callers go on
    /// with their install, uninstall or stop, so failures are logged, not thrown.
    /// </summary>
    public class WindowsServiceNonInstallController
    {
        /// <summary>
        /// The log names this class as the source.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Win32 error read from the Win32Exception inside the InvalidOperationException that Start
        /// throws: the service could not log on as its account.
        /// </summary>
        private const int ERROR_SERVICE_LOGON_FAILED = 1069;

        /// <summary>
        /// Win32 error for a wrong user name or password; its system text goes into the log.
        /// </summary>
        private const int ERROR_LOGON_FAILURE = 1326;

        /// <summary>
        /// One limit for both start and stop; past it WaitForStatus throws
        /// System.ServiceProcess.TimeoutException.
        /// </summary>
        private static readonly TimeSpan WaitTimeout = TimeSpan.FromSeconds(60);

        private readonly string serviceName;

        public WindowsServiceNonInstallController(string serviceName)
        {
            this.serviceName = serviceName;
        }

        public void StartWindowsService()
        {
            Logger.Debug($">> '{serviceName}'");
            try
            {
                // Reading Status of a service that is not installed throws
                // InvalidOperationException, which ends in the last catch.
                using (var serviceController = new ServiceController(serviceName))
                {
                    // Start on a running service would throw, so that case is only logged.
                    if (serviceController.Status == ServiceControllerStatus.Running)
                    {
                        Logger.Information(Resources.ID_Error_WindowsService_AlreadyRunning);
                    }
                    else
                    {
                        serviceController.Start();
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, WaitTimeout);
                    }
                }
            }
            catch (System.ServiceProcess.TimeoutException ex)
            {
                // A service that was start pending and then stopped also ends the wait here.
                using (var serviceController = new ServiceController(serviceName))
                {
                    // A fresh controller reads the status after the wait. Stopped means the start
                    // failed, and any other state means it is still on its way.
                    var text = serviceController.Status == ServiceControllerStatus.Stopped ? string.Format(Resources.ID_Error_WindowsService_FailedToStart, serviceName) : Resources.ID_Error_WindowsService_Timeout;
                    Logger.Error(text, ex);
                }
            }
            catch (InvalidOperationException ex) when ((ex.InnerException as Win32Exception)?.NativeErrorCode == ERROR_SERVICE_LOGON_FAILED)
            {
                Logger.Error(Resources.ID_Error_WindowsService_UnableToLogonUser, ex);
            }
            catch (InvalidOperationException ex) when ((ex.InnerException as Win32Exception)?.NativeErrorCode == ERROR_LOGON_FAILURE)
            {
                Logger.Error(string.Format(Resources.ID_Error_WindowsService_LogonFailure, ex.InnerException.Message), ex);
            }
            catch (Exception ex)
            {
                Logger.Error($"[AcknowledgedException] Could not start the service '{serviceName}'.", ex);
            }
            Logger.Debug("<<");
        }

        public void StopWindowsService()
        {
            Logger.Debug($">> '{serviceName}'");
            try
            {
                using (var serviceController = new ServiceController(serviceName))
                {
                    // Every state but Stopped gets Stop, pending ones too. A service that cannot
                    // stop now throws, and that is only logged.
                    if (serviceController.Status != ServiceControllerStatus.Stopped)
                    {
                        serviceController.Stop();
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, WaitTimeout);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"[AcknowledgedException] Could not stop the service '{serviceName}'.", ex);
            }
            Logger.Debug("<<");
        }
    }
}
