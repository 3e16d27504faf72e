/*
 * Outcome states; Undefined has the value 0, so it is the default for an unset field.
 */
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
