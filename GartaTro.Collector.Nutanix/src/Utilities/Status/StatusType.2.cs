/*
 * Outcome states, with Undefined as the default zero value.
 */
#pragma warning disable CS8632

namespace GartaTro.Collector.Nutanix.Utilities.Status
{
    public enum StatusType
    {
        Undefined,
        Skipped,
        Disabled,
        Success,
        Warning,
        Error
    }
}
