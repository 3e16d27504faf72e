/*
 * Base for loggers that share level filtering and timestamp formatting. Log(string) drops messages
 * below the minimum level, prefixes local time and UTC offset, and passes the line to the
 * subclass's LogInternal. The object and exception overloads turn their input into text and reuse
 * that path. Subclasses release resources by overriding Dispose(bool).
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace GartaTro.Collector.Cohesity.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public abstract class LoggerBase : ILogger
    {
        private readonly LogLevel _minimumLogLevel;

        protected LoggerBase(LogLevel minimumLogLevel)
        {
            _minimumLogLevel = minimumLogLevel;
        }
        
        protected abstract void LogInternal(string message);

        public virtual void Log(LogLevel logLevel, string message)
        {
            // Null messages throw even when the level would have filtered them out.
            Guard.ArgumentIsNotNull(message, nameof(message));
            if (!ShouldLog(logLevel))
            {
                return;
            }

            // GetUtcOffset accounts for daylight saving, so the offset matches the current local time.
            var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // Duration makes the offset positive, so the sign is written once. For example, -05:30
            // becomes "-" followed by 05:30.
            var sign = offset < TimeSpan.Zero ? "-" : "+";
            offset = offset.Duration();

            // We can't rely on DateTimeOffset's format expression including the offset due to differences between Windows and Mono (browser WASM)
            var messageWithDate = $"{DateTime.Now:s}{sign}{offset.Hours:00}:{offset.Minutes:00} {message}";
            LogInternal(messageWithDate);
        }

        public void Log(LogLevel logLevel, object data)
        {
            Guard.ArgumentIsNotNull(data, nameof(data));
            // Objects are logged as their full type name, then their JSON form.
            Log(logLevel, data.GetType().FullName + ": " + JsonConvert.SerializeObject(data));
        }

        public void Log(LogLevel logLevel, Exception exception)
        {
            Guard.ArgumentIsNotNull(exception, nameof(exception));
            // Using ToString includes the stack trace and, for CollectorException, its Data JSON.
            Log(logLevel, exception.ToString());
        }

        private bool ShouldLog(LogLevel level)
        {
            // Compares the enum's underlying integers, so a level passes when it is equal to or
            // above the minimum.
            return (int) level >= (int) _minimumLogLevel;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
