/*
 * Runs Initialization_Thread through the shared ThreadStarter base, naming the thread after that
 * class and supplying a static entry point that takes the cancellation token out of its argument.
 */
using System.Threading;

using Common.Thread;

namespace PhishAlert.OP
{
    internal class Initialization_ThreadStarter : ThreadStarter
    {
        public Initialization_ThreadStarter(CancellationToken cancellationToken)
            : base(new ParameterizedThreadStart(ThreadFunc), cancellationToken, nameof(Initialization_Thread))
        {
        }

        /// <summary>
        /// The argument is cast with as, so anything other than a CancellationTokenAndObject
        /// becomes null and throws here.
        /// </summary>
        private static void ThreadFunc(object cancellationTokenAndObject_AsObject)
        {
            new Initialization_Thread((cancellationTokenAndObject_AsObject as CancellationTokenAndObject).CancellationToken).ThreadFunc();
        }
    }
}
