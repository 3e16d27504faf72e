/*
 * Describes a paged, conditional query over discovered devices and turns condition and field enum
 * values into display text. A filter holds page settings and a set of field, condition and value
 * rules under one logical operand. Both helpers return an empty string for any value they do not
 * handle.
 */
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    public static class RapidDiscoveryConditionHelper
    {
        /// <summary>
        /// Returns lower-case phrases, e.g. DoesNotStartWith gives "does not start with".
        /// </summary>
        public static string GetString(RapidDiscoveryCondition condition)
        {
            switch (condition)
            {
                case RapidDiscoveryCondition.Is:
                    return "is";
                case RapidDiscoveryCondition.IsNot:
                    return "is not";
                case RapidDiscoveryCondition.Contains:
                    return "contains";
                case RapidDiscoveryCondition.DoesNotContain:
                    return "does not contain";
                case RapidDiscoveryCondition.DoesNotEndWith:
                    return "does not end with";
                case RapidDiscoveryCondition.DoesNotStartWith:
                    return "does not start with";
                case RapidDiscoveryCondition.StartsWith:
                    return "starts with";
                case RapidDiscoveryCondition.EndsWith:
                    return "ends with";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Page and PageLength are unsigned, so neither can be negative; one Operand applies to the
    /// whole Conditions set.
    /// </summary>
    public class RapidDiscoveryFilter
    {
        public uint Page { get; set; }

        public uint PageLength { get; set; }

        public IEnumerable<RapidDiscoveryFilterCondition> Conditions { get; set; }

        public RapidDiscoveryFilterLogicalOperand Operand { get; set; }
    }

    public class RapidDiscoveryFilterCondition
    {
        public RapidDiscoveryFilterField Field { get; set; }

        public RapidDiscoveryCondition Condition { get; set; }

        public string Value { get; set; }

        public bool IsCaseSensitive { get; set; }
    }

    public static class RapidDiscoveryFilterFieldHelper
    {
        /// <summary>
        /// HostName shows as "Name" and OperatingSystem as "OS"; Status uses the enum name, giving
        /// "Status".
        /// </summary>
        public static string GetString(RapidDiscoveryFilterField field)
        {
            switch (field)
            {
                case RapidDiscoveryFilterField.IpAddress:
                    return "IP Address";
                case RapidDiscoveryFilterField.HostName:
                    return "Name";
                case RapidDiscoveryFilterField.Status:
                    return field.ToString();
                case RapidDiscoveryFilterField.OperatingSystem:
                    return "OS";
                default:
                    return string.Empty;
            }
        }
    }
}
