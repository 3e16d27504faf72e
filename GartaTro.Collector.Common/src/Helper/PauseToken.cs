using System.Threading.Tasks;

namespace GartaTro.Collector.Common.Helper;

/// <summary>
/// Default tokens have no source and never pause.
/// </summary>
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
        // A pause that ends between the check and the call returns an already completed task.
        return IsPaused ? _source.WaitWhilePausedAsync() : PauseTokenSource._completedTask;
    }
}
