/*
 * Converts a RapidDiscoveryFilter into a compiled boolean predicate over any item type.
 */
using System;
using System.Linq.Expressions;
using GartaTro.RapidDiscovery.Orchestrator.Common;

namespace GartaTro.RapidDiscovery.Orchestrator.QueryBuilders
{
    public interface ILambdaBuilder
    {
        Func<TType, bool> BuildCompositeComparisionLambda<TType>(RapidDiscoveryFilter filter);
    }
}
