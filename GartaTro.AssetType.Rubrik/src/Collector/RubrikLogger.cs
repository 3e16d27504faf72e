using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using LogLevel = GartaTro.Collector.Rubrik.Utilities.Logging.LogLevel;
using Newtonsoft.Json;
using System;

namespace GartaTro.AssetType.Rubrik.Collector
{
    /// <summary>
    /// This logger is used to write traces while collecting Rubrik data.
    /// </summary>
    public class RubrikLogger : ILogger, IDisposable
    {
        private readonly ITrace _trace;

        /// <summary>
        /// Initializes a new instance of the <see cref="RubrikLogger"/> class.
        /// </summary>
        /// <param name="trace">Object for traces.</param>
        public RubrikLogger(ITrace trace)
        {
            // Wraps the trace so every message is tagged with this class name.
            _trace = new ContextLogger(trace, nameof(RubrikLogger));
        }

        /// <summary>
        /// release all resources.
        /// </summary>
        public void Dispose()
        {
            _trace.Dispose();
        }

        /// <summary>
        /// Log messages.
        /// </summary>
        /// <param name="logLevel">Log Level.</param>
        /// <param name="message">Message.</param>
        public void Log(LogLevel logLevel, string message)
        {
            // Levels outside these four are dropped without logging.
            switch (logLevel)
            {
                case LogLevel.Debug: _trace.Debug(message); break;
                case LogLevel.Info: _trace.Info(message); break;
                case LogLevel.Warning: _trace.Warn(message); break;
                case LogLevel.Error: _trace.Error(message); break;
            }
        }

        /// <summary>
        /// Log a data with JSON format.
        /// </summary>
        /// <param name="logLevel">Log Level.</param>
        /// <param name="data">Data.</param>
        public void Log(LogLevel logLevel, object data)
        {
            // Serialized as JSON, so any value Newtonsoft can serialize, including null, is logged
            // as text.
            var message = JsonConvert.SerializeObject(data);
            Log(logLevel, message);
        }

        /// <summary>
        /// Log an exception.
        /// </summary>
        /// <param name="logLevel">Log Level.</param>
        /// <param name="exception">Exception object.</param>
        public void Log(LogLevel logLevel, Exception exception)
        {
            switch (logLevel)
            {
                // The message is empty; the exception carries all the detail.
                case LogLevel.Debug: _trace.Debug(string.Empty, exception); break;
                case LogLevel.Info: _trace.Info(string.Empty, exception); break;
                case LogLevel.Warning: _trace.Warn(string.Empty, exception); break;
                case LogLevel.Error: _trace.Error(string.Empty, exception); break;
            }
        }
    }
}
