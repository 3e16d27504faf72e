/*
 * Decides whether a filter group needs all of its parts to match or any one.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    public enum RapidDiscoveryFilterLogicalOperand
    {
        And,
        Or,
    }
}
