namespace GartaTro.SyvoVel.DomainObjects
{
    /// <summary>
    /// Outcome of one publishing step; only network failure is named as a failure kind.
    /// </summary>
    public enum OperationResult
    {
        Success,
        NetworkFailure,
        // The name the collector run screen compares a failed live upload with.
        Failure = NetworkFailure
    }
}
