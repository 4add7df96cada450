/*
 * Sleeps in short steps and checks a cancellation token between steps, so a wait can end early.
 */
using System.Threading;

namespace Common.Thread
{
  public class CancellableSleep
  {
    private readonly CancellationToken cancellationToken;

    public CancellableSleep(CancellationToken cancellationToken)
    {
      this.cancellationToken = cancellationToken;
    }

    public void Sleep(int millisecondsTimeout, int millisecondsBetweenChecksForShouldStop = 100)
    {
      var timeStart = System.DateTime.Now;
      // Checks happen only between steps, so a 250 ms timeout with 100 ms steps lasts about 300
      // ms. An already cancelled token or a zero timeout returns at once.
      while (!this.cancellationToken.IsCancellationRequested
        && (System.DateTime.Now - timeStart).TotalMilliseconds < millisecondsTimeout) {
        System.Threading.Thread.Sleep(millisecondsBetweenChecksForShouldStop);
      }
    }

    public void Sleep(System.TimeSpan timeout, int millisecondsBetweenChecksForShouldStop = 100)
    {
      var timeStart = System.DateTime.Now;
      while (!this.cancellationToken.IsCancellationRequested
        && System.DateTime.Now - timeStart < timeout) {
        System.Threading.Thread.Sleep(millisecondsBetweenChecksForShouldStop);
      }
    }
  }
}
