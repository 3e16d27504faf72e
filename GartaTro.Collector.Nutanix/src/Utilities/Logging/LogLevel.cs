/*
 * Four severities valued 0 to 3, with Debug the lowest and Error the highest.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Logging
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        // The name the adaptor's logger uses for Warning.
        Warn = Warning,
    }
}
