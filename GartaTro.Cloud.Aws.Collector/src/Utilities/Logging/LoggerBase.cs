/*
 * Formats log lines and drops those below a minimum level before passing them to a subclass's
 * LogInternal sink. The object and exception overloads turn their input into text and go through
 * the string overload, so the level check and the line format stay in one place.
 */
using System;
using System.Threading;

using Newtonsoft.Json;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Logging
{
    public abstract class LoggerBase : ILogger
    {
        private readonly LogLevel _minimumLogLevel;

        protected LoggerBase(LogLevel minimumLogLevel)
        {
            _minimumLogLevel = minimumLogLevel;
        }

        public virtual void Log(LogLevel logLevel, string message)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));

            if (!ShouldLog(logLevel))
            {
                return;
            }

            // Each line holds the level, a round-trip UTC timestamp, the managed thread id and
            // then the message.
            LogInternal($"[{logLevel}] {DateTime.UtcNow:o} [{Thread.CurrentThread.ManagedThreadId}] {message}");
        }

        public void Log(LogLevel logLevel, object data)
        {
            Guard.ArgumentIsNotNull(data, nameof(data));

            // The type name and JSON are built before the level check, even when the line is then
            // dropped.
            Log(logLevel, $"{data.GetType().FullName}: {JsonConvert.SerializeObject(data)}");
        }

        public void Log(LogLevel logLevel, Exception exception)
        {
            Guard.ArgumentIsNotNull(exception, nameof(exception));

            Log(logLevel, exception.ToString());
        }

        private bool ShouldLog(LogLevel level)
        {
            // Compares the enum values, so a level passes only when its value is at least the
            // minimum's.
            return level >= _minimumLogLevel;
        }

        protected abstract void LogInternal(string message);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty hook that subclasses override to release their resources.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }
}
