/*
 * Base of the loggers (Aggregate/Custom/Debug/FileLogger): drops messages below the minimum level,
 * adds a timestamp and hands the line to the subclass's LogInternal. It follows the class of the
 * same name in the Cohesity and Nutanix collector libraries.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace GartaTro.Collector.Rubrik.Utilities.Logging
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
            Guard.ArgumentIsNotNull(message, nameof(message));
            if (logLevel < _minimumLogLevel)
            {
                return;
            }

            var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            var sign = offset < TimeSpan.Zero ? "-" : "+";
            offset = offset.Duration();
            LogInternal($"{DateTime.Now:s}{sign}{offset.Hours:00}:{offset.Minutes:00} {message}");
        }

        public void Log(LogLevel logLevel, object data)
        {
            Guard.ArgumentIsNotNull(data, nameof(data));
            Log(logLevel, data.GetType().FullName + ": " + JsonConvert.SerializeObject(data));
        }

        public void Log(LogLevel logLevel, Exception exception)
        {
            Guard.ArgumentIsNotNull(exception, nameof(exception));
            Log(logLevel, exception.ToString());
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
