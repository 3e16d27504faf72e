namespace GartaTro.SyvoVel.DomainObjects
{
    /// <summary>
    /// Outcome of one publishing step; only network failure is named as a failure kind.
    /// </summary>
    public enum OperationResult
    {
        Success,
        NetworkFailure
    }
}
