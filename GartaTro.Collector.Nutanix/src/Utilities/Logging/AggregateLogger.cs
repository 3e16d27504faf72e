/*
 * Fans one log call out to several loggers. Because Log is overridden, the Error level passed to
 * the base constructor never filters anything; each inner logger applies its own minimum level and
 * timestamp. The object and exception overloads inherited from LoggerBase call the virtual string
 * overload, so they reach the inner loggers too, already turned into text.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Logging;

using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// The <see cref="AggregateLogger"/> class is a composite logger that holds a collection of loggers
/// that all get the messages passed to this logger.
/// </summary>
/// <remarks>
/// This logger is useful when you want to get log messages written to multiple locations.
/// </remarks>
/// <example>
/// <code>
/// var logger = new AggregateLogger(new ConsoleLogger(), new FileLogger("application.log"));
/// </code>
/// </example>
[ExcludeFromCodeCoverage]
public class AggregateLogger : LoggerBase
{
#pragma warning disable SA1201
    /// <summary>
    /// Taken as given from the params array; the aggregate disposes these loggers along with
    /// itself.
    /// </summary>
    private readonly ILogger[] _loggers;
#pragma warning restore SA1201

    /// <summary>
    /// Initializes a new instance of the <see cref="AggregateLogger"/> class.
    /// </summary>
    /// <param name="loggers">Array of loggers to aggregate</param>
    public AggregateLogger(params ILogger[] loggers)
        : base(LogLevel.Error)
    {
        _loggers = loggers;
    }

    /// <inheritdoc />
    /// <remarks>
    /// The <see cref="AggregateLogger" /> implementation of <see cref="LogInternal"/> does not
    /// do anything because this logger simply forwards the call to the other loggers it aggregates.
    /// </remarks>
    protected override void LogInternal(string message)
    {
        // don't need to do anything for this logger
        // since it simply forwards to its aggregated loggers
    }

    /// <inheritdoc />
    /// <remarks>
    /// The <see cref="AggregateLogger" /> implementation of <see cref="LoggerBase.Log(LogLevel, string)" />
    /// forwards the call to each of the loggers that were passed into this instance of <see cref="AggregateLogger"/>.
    /// </remarks>
    public override void Log(LogLevel logLevel, string message)
    {
        // Loggers run in array order; an exception from one stops the rest from receiving the
        // message.
        foreach (var logger in _loggers)
        {
            logger.Log(logLevel, message);
        }
    }

    /// <inheritdoc />
    /// <remarks>
    /// The <see cref="AggregateLogger" /> implementation of <see cref="Dispose(Boolean)"/> ensures that
    /// all of its aggregated loggers are also disposed.
    /// </remarks>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // Inner loggers are disposed only on an explicit Dispose call, not when disposing is
        // false.
        if (!disposing)
        {
            return;
        }

        foreach (var logger in _loggers)
        {
            logger.Dispose();
        }
    }
}
