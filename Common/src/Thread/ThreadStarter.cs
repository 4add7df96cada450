/*
 * Runs a delegate on a background thread and later waits for that thread to finish. The delegate
 * receives the cancellation token and a caller object bundled in one CancellationTokenAndObject.
 * Start must be called before EndStop.
 */
using System.Reflection;
using System.Threading;
using Logging.Api;

namespace Common.Thread
{
  public class ThreadStarter
  {
    private readonly ParameterizedThreadStart parameterizedThreadStart;
    private readonly CancellationToken cancellationToken;
    private readonly string name;
    private System.Threading.Thread thread;

    public ThreadStarter(
      ParameterizedThreadStart parameterizedThreadStart,
      CancellationToken cancellationToken,
      string name = "")
    {
      this.parameterizedThreadStart = parameterizedThreadStart;
      this.cancellationToken = cancellationToken;
      this.name = name;
    }

    private static readonly ILogger Logger = LoggerFactory.GetLogger(
      MethodBase.GetCurrentMethod().DeclaringType);

    public void Start(object obj = null)
    {
      Logger.Debug(">>");

      // The thread is a background thread, so it does not keep the process alive at exit.
      this.thread = new System.Threading.Thread(this.parameterizedThreadStart) {
        IsBackground = true,
        Name = name,
      };
      this.thread.Start(
        new CancellationTokenAndObject {
          CancellationToken = this.cancellationToken,
          Obj = obj,
        });
    }

    public void EndStop()
    {
      Logger.Debug(">>");
      // This only waits. The token must be cancelled elsewhere, or Join blocks until the delegate
      // returns on its own.
      this.thread.Join();
      Logger.Debug("<<");
    }
  }

  public class CancellationTokenAndObject
  {
    public CancellationToken CancellationToken;
    public object Obj;
  }
}
