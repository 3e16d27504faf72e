using System;

namespace GartaTro.Collector.Cohesity.Utilities.Logging
{
    /// <summary>
    /// Interface to define how logger should work
    /// </summary>
    public interface ILogger : IDisposable
    {
        /// <summary>
        /// Writes a string to log
        /// </summary>
        /// <param name="logLevel">Can be Info, Debug, Warning, Error</param>
        /// <param name="message">Text</param>
        void Log(LogLevel logLevel, string message);

        /// <summary>
        /// Writes to the log
        /// </summary>
        /// <param name="logLevel">Can be Info, Debug, Warning, Error</param>
        /// <param name="data">Object to serialize and log</param>
        void Log(LogLevel logLevel, object data);

        /// <summary>
        /// Writes an exceptoin to the log
        /// </summary>
        /// <param name="logLevel">Can be Info, Debug, Warning, Error</param>
        /// <param name="exception">An exception to log</param>
        void Log(LogLevel logLevel, Exception exception);
    }
}
