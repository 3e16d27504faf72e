namespace GartaTro.Collector.Nutanix.Utilities.Logging;

using System.Diagnostics.CodeAnalysis;

/// <summary>
/// The <see cref="DebugLogger"/> is a logger meant for debugging sessions;
/// it does not write its log messages anywhere.
/// </summary>
[ExcludeFromCodeCoverage]
public class DebugLogger : LoggerBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DebugLogger"/> class.
    /// </summary>
    /// <param name="minimumLogLevel">Minimum log level</param>
    public DebugLogger(LogLevel minimumLogLevel)
        : base(minimumLogLevel)
    {
    }

    /// <inheritdoc />
    protected override void LogInternal(string message)
    {
    }
}
