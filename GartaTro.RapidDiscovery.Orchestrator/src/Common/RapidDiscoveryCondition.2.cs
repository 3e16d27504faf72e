namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    /// <summary>
    /// The options that a comparison lambda can perform using user-defined filters.
    /// </summary>
    public enum RapidDiscoveryCondition
    {
        /// <summary>
        /// Negated members invert their positive counterpart, so each pair must stay consistent
        /// when matching is changed.
        /// </summary>
        Is,
        IsNot,
        Contains,
        DoesNotContain,
        StartsWith,
        DoesNotStartWith,
        EndsWith,
        DoesNotEndWith
    }
}
