/*
 * Hides the visible top-level window of one process from a background thread. The manager creates
 * a cancellation source and a ThreadStarter subclass, and passes the process id to its Start. The
 * static ThreadFunc expects that id to come back as the Obj of a CancellationTokenAndObject and
 * hands it to a Msinfo32WindowHiderThread. That thread waits one second and then makes a single
 * EnumWindows pass. The pass hides the first visible window owned by the process, or stops early
 * once cancellation is requested. Stop cancels the token, waits one second, and then calls EndStop
 * on the starter.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Common.Thread;
using Logging.Api;
using Pinvoke.User32Dll.NativeTypes;
using Pinvoke.User32Dll;

namespace Troubleshooter.Product
{
    [ExcludeFromCodeCoverage]
    internal class Msinfo32WindowHider_ThreadManager
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Id of the process whose window is hidden; fixed at construction and passed to every
        /// Start.
        /// </summary>
        readonly int msinfo32ProcessID;

        private Msinfo32WindowHiderThreadStarter msinfo32WindowHiderThreadStarter;
        private CancellationTokenSource cancellationTokenSource;

        public Msinfo32WindowHider_ThreadManager(int msinfo32ProcessID)
        {
            this.msinfo32ProcessID = msinfo32ProcessID;
        }

        public void Start()
        {
            Logger.Debug(">>");

            // Each Start makes a new source and starter; a second Start replaces both, so Stop
            // then reaches only the newest ones.
            this.cancellationTokenSource = new CancellationTokenSource();
            msinfo32WindowHiderThreadStarter = new Msinfo32WindowHiderThreadStarter(cancellationTokenSource.Token);
            msinfo32WindowHiderThreadStarter.Start(msinfo32ProcessID);

            Logger.Debug("<<");
        }

        public void Stop()
        {
            Logger.Debug(">>");

            // Stop before any Start does nothing.
            if (this.cancellationTokenSource == null)
            {
                return;
            }

            this.cancellationTokenSource.Cancel();

            // The one-second pause after Cancel comes before EndStop; the callback checks the
            // token for each window it visits.
            Thread.Sleep(1000);

            if (msinfo32WindowHiderThreadStarter != null)
            {
                msinfo32WindowHiderThreadStarter.EndStop();
            }

            Logger.Debug("<<");
        }
    }

    [ExcludeFromCodeCoverage]
    internal class Msinfo32WindowHiderThread
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static because EnumWindowsCallback is static and receives only an lParam of 0; every
        /// constructor call overwrites these, so the most recently constructed instance's values
        /// are used.
        /// </summary>
        static int msinfo32ProcessID = 0;
        static CancellationToken cancellationToken;

        public Msinfo32WindowHiderThread(int msinfo32ProcessID, CancellationToken cancellationToken)
        {
            Msinfo32WindowHiderThread.msinfo32ProcessID = msinfo32ProcessID;
            Msinfo32WindowHiderThread.cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Returning false ends EnumWindows. The pass ends on cancellation or after the first
        /// matching window is hidden; otherwise it continues through all top-level windows.
        /// </summary>
        public static bool EnumWindowsCallback(IntPtr handle, int lParam)
        {
            bool retVal = true;

            if (cancellationToken.IsCancellationRequested)
            {
                retVal = false;
            }
            else
            {
                // Invisible windows are skipped, so a window that is already hidden never counts
                // as the match.
                if (NativeMethods.IsWindowVisible(handle))
                {
                    NativeMethods.GetWindowThreadProcessId(handle, out uint currentHandlePid);

                    if (msinfo32ProcessID == currentHandlePid)
                    {
                        retVal = false;

                        NativeMethods.ShowWindow(handle, (int)ShowWindowCommands.Hide);
                    }
                }
            }

            return retVal;
        }

        public void ThreadFunc()
        {
            Logger.Debug(">>");

            try
            {
                // Only one enumeration follows this wait; if the window does not exist yet,
                // nothing is hidden and there is no retry.
                Thread.Sleep(millisecondsTimeout: 1 * 1000);

                NativeMethods.EnumWindows(new EnumWindowsProc(EnumWindowsCallback), lParam: 0);
            }
            catch (Exception exceptionRateIsVerySmall)
            {
                // Every exception stops here and is only logged, so a failure never reaches the
                // thread that started this one.
                Logger.Error("[" + nameof(AcknowledgedException) + "] Main function of thread " + Thread.CurrentThread.Name + ". We are not allowed to throw exceptions towards other threads.", exceptionRateIsVerySmall);

                //Never throw an exception towards other threads.
            }

            Logger.Debug("<<");
        }
    }

    [ExcludeFromCodeCoverage]
    internal class Msinfo32WindowHiderThreadStarter : ThreadStarter
    {
        public Msinfo32WindowHiderThreadStarter(CancellationToken cancellationToken) : base(ThreadFunc, cancellationToken, nameof(Msinfo32WindowHiderThreadStarter))
        {
        }

        /// <summary>
        /// Unpacks the token and the process id; the id is unboxed directly as an int.
        /// </summary>
        static void ThreadFunc(object cancellationTokenAndObject_AsObject)
        {
            var cancellationTokenAndObject = cancellationTokenAndObject_AsObject as CancellationTokenAndObject;
            new Msinfo32WindowHiderThread(
                (int) cancellationTokenAndObject.Obj,
                cancellationTokenAndObject.CancellationToken)
                .ThreadFunc();
        }
    }
}
