/*
 * Lets a controller pause and resume asynchronous work that awaits a token. While paused the
 * source holds a completion source whose task waiters await. Pausing installs one only when none
 * exists. Resuming atomically clears and completes it, releasing every waiter at once. A default
 * token with no source never reports paused.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Collector.Common.Helper
{
    [ExcludeFromCodeCoverage]
    public class PauseTokenSource
    {
        internal static readonly Task _completedTask = Task.FromResult(true);

        public bool IsPaused
        {
            get => _isPaused != null;
            set
            {
                if (value)
                {
                    Interlocked.CompareExchange(ref _isPaused, new TaskCompletionSource<bool>(), null);
                }
                else
                {
                    while (true)
                    {
                        var tcs = _isPaused;
                        if (tcs == null) return;
                        // Retries if another thread changed the field after the read, so only the
                        // thread that cleared this instance calls SetResult.
                        if (Interlocked.CompareExchange(ref _isPaused, null, tcs) == tcs)
                        {
                            tcs.SetResult(true);
                            break;
                        }
                    }
                }
            }
        }

        internal Task WaitWhilePausedAsync()
        {
            var cur = _isPaused;
            return cur != null ? cur.Task : _completedTask;
        }

        public PauseToken Token => new PauseToken(this);
        private volatile TaskCompletionSource<bool> _isPaused;
    }

    public struct PauseToken
    {
        private readonly PauseTokenSource _source;

        internal PauseToken(PauseTokenSource source)
        {
            _source = source;
        }

        public bool IsPaused => _source != null && _source.IsPaused;

        public Task WaitWhilePausedAsync()
        {
            // Returns an already completed task when not paused, so callers can always await.
            return IsPaused ? _source.WaitWhilePausedAsync() : PauseTokenSource._completedTask;
        }
    }
}
