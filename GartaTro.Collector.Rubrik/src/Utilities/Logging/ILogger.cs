/*
 * Disposable logging contract taking a severity with text, any object, or an exception.
 */
using System;

namespace GartaTro.Collector.Rubrik.Utilities.Logging
{
    public interface ILogger : IDisposable
    {
        void Log(LogLevel logLevel, string message);
        void Log(LogLevel logLevel, object data);
        void Log(LogLevel logLevel, Exception exception);
    }
}
