/*
 * Binds Troubleshooter_DisableVerboseLog_PluginThread to the ThreadStarter base, handing it the
 * static entry point, the stop token and a name.
 */
using System.Threading;
using Common.Thread;

namespace OpManager
{
    internal class Troubleshooter_DisableVerboseLog_PluginThreadStarter : ThreadStarter
    {
        public Troubleshooter_DisableVerboseLog_PluginThreadStarter(CancellationToken cancellationToken)
            : base(ThreadFunc, cancellationToken, "Troubleshooter_DisableVerboseLog_PluginThread")
        {
        }
        
        private static void ThreadFunc(object cancellationTokenAndObject_AsObject)
        {
            // The argument must be a CancellationTokenAndObject; any other object makes the
            // as-cast null, and reading the token then throws.
            new Troubleshooter_DisableVerboseLog_PluginThread((cancellationTokenAndObject_AsObject as CancellationTokenAndObject).CancellationToken).ThreadFunc();
        }

    }
}
