/*
 * Hands each message that passes the minimum level to a caller-supplied action, already prefixed
 * with LoggerBase's timestamp.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Logging;

using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Custom logger that forwards log messages to a provided callback.
/// </summary>
/// <example>
/// <code>
/// // create a logger that sends log messages to the application's event log
/// var logger = new CustomLogger(data => new EventLog("sample-log").WriteEntry(data));
/// </code>
/// </example>
[ExcludeFromCodeCoverage]
public class CustomLogger : LoggerBase
{
    private readonly Action<string> _loggerAction;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomLogger"/> class.
    /// </summary>
    /// <param name="minimumLogLevel">Minimum log level</param>
    /// <param name="loggerAction">Log action</param>
    public CustomLogger(LogLevel minimumLogLevel, Action<string> loggerAction)
        : base(minimumLogLevel)
    {
        // Stored as given; it is first invoked on the first message that passes the level check.
        _loggerAction = loggerAction;
    }

    /// <inheritdoc />
    protected override void LogInternal(string message)
    {
        // Runs synchronously on the logging thread, so an exception thrown by the action reaches
        // the caller of Log.
        _loggerAction(message);
    }
}
