/*
 * Describes a filter tree. Each node joins its own conditions and its nested child filters with
 * one logical operand, which allows mixed And and Or groups.
 */
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    /// <summary>
    /// Represents a grouping of FilterConditions.
    /// </summary>
    public class RapidDiscoveryFilter
    {
        public RapidDiscoveryFilterLogicalOperand LogicalOperand { get; set; }

        public List<RapidDiscoveryFilterCondition> Conditions { get; set; }

        public List<RapidDiscoveryFilter> Filters { get; set; }
    }
}
