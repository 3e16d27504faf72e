/*
 * Base for loggers. The public Log overloads check for null, drop messages below the minimum
 * level, add a timestamp and pass the line to the subclass's LogInternal. The object and exception
 * overloads turn their argument into text and go through the virtual string overload, so a
 * subclass that overrides it sees every message.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Logging;

using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

/// <summary>
/// The <see cref="LoggerBase"/> class is an implementaton of <see cref="ILogger"/> that promotes
/// inheritance-based loggers.
/// </summary>
/// <remarks>
/// <para>
/// The purpose of this class is to ensure that all messages are logged with the proper log level.
/// Most loggers simply dump a string to some output sink.  This class implements the top-level methods
/// of <see cref="ILogger"/> using extensibility model that allows logger implementations to enable
/// or disable logging based on the minimum log level.
/// </para>
/// </remarks>
[ExcludeFromCodeCoverage]
public abstract class LoggerBase : ILogger
{
    private readonly LogLevel _minimumLogLevel;

    /// <inheritdoc />
    protected abstract void LogInternal(string message);

    /// <summary>
    /// Initializes a new instance of the <see cref="LoggerBase"/> class.
    /// </summary>
    /// <param name="minimumLogLevel">Initial log level.</param>
    protected LoggerBase(LogLevel minimumLogLevel)
    {
        this._minimumLogLevel = minimumLogLevel;
    }

    /// <inheritdoc />
    public virtual void Log(LogLevel logLevel, string message)
    {
        Guard.ArgumentIsNotNull(message, nameof(message));

        if (!ShouldLog(logLevel))
        {
            return;
        }

        // GetUtcOffset gives the zone's offset at the current time, including any daylight-saving
        // adjustment. With an offset of +1 hour, the line reads as the sortable local time, then
        // +01:00, a space and the message.
        var now = DateTime.Now;
        var currentTimeZone = TimeZoneInfo.Local.GetUtcOffset(now);
        var offsetSign = currentTimeZone < TimeSpan.Zero ? "-" : "+";
        var offset = currentTimeZone.Duration();
        LogInternal($"{now:s}{offsetSign}{offset.Hours:00}:{offset.Minutes:00} {message}");
    }

    /// <inheritdoc />
    public void Log(LogLevel logLevel, object data)
    {
        Guard.ArgumentIsNotNull(data, "data");
        // The runtime type's full name comes before the JSON, so two types with the same shape can
        // still be told apart in the log.
        Log(logLevel, data.GetType().FullName + ": " + JsonConvert.SerializeObject(data));
    }

    /// <inheritdoc />
    public void Log(LogLevel logLevel, Exception exception)
    {
        Guard.ArgumentIsNotNull(exception, nameof(exception));
        Log(logLevel, exception.ToString());
    }

    private bool ShouldLog(LogLevel level)
    {
        // Compares enum values, so a level is logged when its value is at or above the minimum.
        return level >= this._minimumLogLevel;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Generic dispose method that can be overridden by
    /// implementations of the <see cref="LoggerBase"/> class
    /// to free/destroy resources held by this logger.
    /// </summary>
    /// <param name="disposing">guide for whether or not this is command should dispose</param>
    protected virtual void Dispose(bool disposing)
    {
    }
}
