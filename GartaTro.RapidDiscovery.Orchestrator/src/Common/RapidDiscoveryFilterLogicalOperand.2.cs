namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    /// <summary>
    /// Which logical operation will be performed between each <see cref="RapidDiscoveryFilter"/>.
    /// </summary>
    public enum RapidDiscoveryFilterLogicalOperand
    {
        /// <summary>
        /// Applies between every filter in a composite, not per filter.
        /// </summary>
        And,
        Or
    }
}
