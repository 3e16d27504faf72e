/*
 * Severity levels, declared from least to most severe.
 */
#pragma warning disable CS8632
namespace GartaTro.Collector.Nutanix.Utilities.Logging
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
