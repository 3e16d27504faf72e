using System;
using GartaTro.RapidDiscovery.Orchestrator.Common;

namespace GartaTro.RapidDiscovery.Orchestrator.QueryBuilders
{
    /// <summary>
    /// Provides functionality to build a predicate delegate based upon the
    /// input <see cref="RapidDiscoveryFilter"/> structure of <see cref="RapidDiscoveryFilterCondition"/>
    /// and <see cref="RapidDiscoveryFilterField"/> structures.
    /// </summary>
    public interface ILambdaBuilder
    {
        /// <summary>
        /// Creates a composite comparision predicate base upon the input <see cref="RapidDiscoveryFilter"/>
        /// structure of <see cref="RapidDiscoveryFilterCondition"/> and <see cref="RapidDiscoveryFilterField"/>
        /// structures.
        /// </summary>
        /// <typeparam name="TType">
        /// Indicates the type over which the lambda predicate will execute.
        /// </typeparam>
        /// <param name="filter">
        /// A <see cref="RapidDiscoveryFilter"/> structure of <see cref="RapidDiscoveryFilterCondition"/>
        /// and <see cref="RapidDiscoveryFilterField"/> structures.
        /// </param>
        /// <returns>
        /// A <see cref="Func{T, Boolean}"/> predicate delegate based upon the input <see cref="RapidDiscoveryFilter"/>
        /// structure of <see cref="RapidDiscoveryFilterCondition"/> and <see cref="RapidDiscoveryFilterField"/>
        /// structures.
        /// </returns>
        Func<TType, bool> BuildCompositeComparisionLambda<TType>(
            RapidDiscoveryFilter filter);
    }
}
