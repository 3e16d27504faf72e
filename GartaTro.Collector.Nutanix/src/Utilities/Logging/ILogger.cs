/*
 * Logs a text, any object or an exception at a chosen level, and is disposable.
 */
using System;

namespace GartaTro.Collector.Nutanix.Utilities.Logging
{
    public interface ILogger : IDisposable
    {
        void Log(LogLevel logLevel, string message);
        void Log(LogLevel logLevel, object data);
        void Log(LogLevel logLevel, Exception exception);
    }
}
