using System;

namespace GartaTro.Cloud.Azure.Collector.Utilities.Logging
{
    /// <summary>
    /// Log sink the host hands to the collectors (the adaptor bridges it to its trace).
    /// </summary>
    public interface ILogger
    {
        void Log(LogLevel logLevel, string message);

        void Log(LogLevel logLevel, object data);

        void Log(LogLevel logLevel, Exception exception);
    }

    /// <summary>
    /// Levels are declared in rising severity.
    /// </summary>
    public enum LogLevel
    {
        Debug,

        Info,

        Warn,

        Error
    }
}
