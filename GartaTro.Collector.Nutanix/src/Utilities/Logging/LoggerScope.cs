/*
 * Times a block of work. It logs a BEGIN line when created and an END line with the elapsed time
 * when disposed, so wrapping the work in a using statement brackets it in the log. Calling
 * Completed before disposal records an item count; without that call the END line says canceled.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Logging;

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// The <see cref="LoggerScope" /> is useful for logging and timing chunks of code.
/// State changes about this chunk of code can then be logged to a paired ILogger
/// through pushing the codes execution time.
/// </summary>
[ExcludeFromCodeCoverage]
public class LoggerScope : IDisposable
{
    private readonly ILogger _logger;
    private readonly LogLevel _logLevel;
    private readonly string _message;
    private readonly Stopwatch _stopwatch = new();

    /// <summary>
    /// Stays null until Completed is called; null is what turns the closing suffix into canceled.
    /// </summary>
    private int? _completed;

    /// <summary>
    /// Initializes a new instance of the <see cref="LoggerScope" /> class,
    /// immediately logging an opening message and initialize a stop watch to record
    /// the time of inner code execution.
    /// </summary>
    /// <param name="logger">Logger</param>
    /// <param name="logLevel">Level of the message to filter out those logs we don't want to push.</param>
    /// <param name="message">Opening message with an optional formats to give more information about
    /// what the scope will be doing</param>
    public LoggerScope(ILogger logger, LogLevel logLevel, string message)
    {
        Guard.ArgumentIsNotNull(logger, nameof(logger));
        Guard.ArgumentIsNotNull(message, nameof(message));

        this._logger = logger;
        this._logLevel = logLevel;
        this._message = message;

        // Logged before the stopwatch starts, so the time spent writing this line is not counted.
        this._logger.Log(logLevel, "BEGIN: " + message);
        this._stopwatch.Start();
    }

    /// <summary>
    /// Adds an optional completed count to the scope to better describe the message the
    /// scope will log when ending.
    /// </summary>
    /// <param name="count">Number of records processed, loaded, scheduled, or as appropriate to what
    /// the scope is performing.</param>
    public void Completed(int count)
    {
        this._completed = count;
    }

    /// <summary>
    /// Closes the logger and logs the closing message
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// dispose method to the Garbage collector
    /// </summary>
    /// <param name="disposing">guide for whether or not this is command should dispose</param>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        this._stopwatch.Stop();
        // Completed(12) gives "(12 items)"; Completed(0) still gives "(0 items)", since only a
        // missing call produces canceled.
        var completed = this._completed.HasValue ? $"{this._completed} items" : "canceled";
        // Elapsed uses the short general TimeSpan format, so 1.5 seconds appears as 0:00:01.5.
        // Disposing twice logs END twice, with the time frozen at the first disposal.
        this._logger.Log(this._logLevel, $"END: ({this._stopwatch.Elapsed:g}): {this._message} ({completed})");
    }
}
