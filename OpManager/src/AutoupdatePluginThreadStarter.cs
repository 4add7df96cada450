/*
 * Adapts AutoupdatePluginThread to the ThreadStarter base, which is handed the static entry point,
 * the stop token and a name.
 */
using System.Threading;
using Common.Thread;

namespace OpManager
{
    internal class AutoupdatePluginThreadStarter : ThreadStarter
    {
        public AutoupdatePluginThreadStarter(CancellationToken cancellationToken)
            : base(ThreadFunc, cancellationToken, "AutoupdatePluginThreadStarter")
        {
        }
        
        private static void ThreadFunc(object cancellationTokenAndObject_AsObject)
        {
            // The argument must be a CancellationTokenAndObject; only its token is passed on to
            // the worker.
            new AutoupdatePluginThread((cancellationTokenAndObject_AsObject as CancellationTokenAndObject).CancellationToken).ThreadFunc();
        }

    }
}
