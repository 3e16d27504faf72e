using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Common.Helper;

/// <summary>
/// Lets workers await a pause without polling; paused while a completion source is present.
/// </summary>
[ExcludeFromCodeCoverage]
public class PauseTokenSource
{
    internal static readonly Task _completedTask = Task.FromResult(true);

    /// <summary>
    /// Null means running; a set completion source means paused and is completed on resume.
    /// </summary>
    private volatile TaskCompletionSource<bool> _isPaused;

    public bool IsPaused
    {
        get => _isPaused != null;
        set
        {
            if (value)
            {
                // Only installs a source when none exists, so repeated pauses keep the one waiters
                // already hold.
                Interlocked.CompareExchange(ref _isPaused, new TaskCompletionSource<bool>(), null);
                return;
            }

            while (true)
            {
                var tcs = _isPaused;
                if (tcs == null)
                {
                    return;
                }

                // Retries if another thread swapped the source first, so each source is completed
                // exactly once.
                if (Interlocked.CompareExchange(ref _isPaused, null, tcs) != tcs)
                {
                    continue;
                }

                // Completed after clearing the field, so released waiters observe the unpaused
                // state.
                tcs.SetResult(true);

                break;
            }
        }
    }

    internal Task WaitWhilePausedAsync()
    {
        var tcs = _isPaused;
        return tcs == null ? _completedTask : tcs.Task;
    }

    public PauseToken Token => new PauseToken(this);
}
