using System.Threading;

namespace LorbeRel.DiagnosticsTool.Logic.Diagnostics
{
    /// <summary>
    /// Cancels the running operation; the next one gets a fresh token.
    /// </summary>
    public class Canceller
    {
        private CancellationTokenSource _source = new();

        public CancellationToken Token => _source.Token;

        public void Cancel()
        {
            var running = Interlocked.Exchange(ref _source, new CancellationTokenSource());
            running.Cancel();
        }
    }
}
