/*
 * Severity levels, numbered zero to three in declared order.
 */
namespace GartaTro.Collector.Rubrik.Utilities.Logging
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
