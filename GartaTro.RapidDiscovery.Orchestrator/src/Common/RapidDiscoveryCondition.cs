/*
 * Lists the comparison operators a filter condition can apply, each positive test paired with its
 * negation.
 */
using GartaTro.RapidDiscovery.Orchestrator.Common.Legacy;

namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    public enum RapidDiscoveryCondition
    {
        Is,
        IsNot,
        Contains,
        DoesNotContain,
        StartsWith,
        DoesNotStartWith,
        EndsWith,
        DoesNotEndWith,
    }
}
