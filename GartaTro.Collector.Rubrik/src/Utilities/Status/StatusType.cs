/*
 * Outcome states; Undefined is explicitly zero, making it the enum's default value.
 */
namespace GartaTro.Collector.Rubrik.Utilities.Status
{
    public enum StatusType
    {
        Undefined = 0,
        Skipped,
        Disabled,
        Success,
        Warning,
        Error
    }
}
