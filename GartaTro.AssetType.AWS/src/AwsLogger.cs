using System;
using ILogger = GartaTro.Cloud.Aws.Collector.Utilities.Logging.ILogger;
using LOTrace = GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;
using AWSLogger = GartaTro.Cloud.Aws.Collector.Utilities.Logging;

namespace GartaTro.AssetType.AWS
{
    /// <summary>
    /// Used to log the steps of Cloud.Aws.Collector library.
    /// </summary>
    internal class AwsLogger : ILogger, IDisposable
    {
        /// <summary>
        /// Used to output logs.
        /// </summary>
        private ITrace _trace;
        /// <summary>
        /// Wraps the trace in a context logger tagged "AWSAdaptor" so collector library messages
        /// can be told apart from the adaptor's own output.
        /// </summary>
        public AwsLogger(ITrace trace)
        {
            _trace = new LOTrace.ContextLogger(trace, "AWSAdaptor");
        }

        /// <summary>
        /// Disposing releases the wrapped context logger.
        /// </summary>
        public void Dispose()
        {
            _trace.Dispose();
        }

        /// <summary>
        /// Saves <paramref name="message"/> string and <paramref name="logLevel"/>.
        /// </summary>
        /// <param name="logLevel">Represents the log level which can be "info", "debug" "warning" or "error".</param>
        /// <param name="message">The string that will be logged.</param>
        public void Log(AWSLogger.LogLevel logLevel, string message)
        {
            // Levels outside these four cases are dropped without being logged.
            switch (logLevel)
            {
                case AWSLogger.LogLevel.Debug:
                    _trace.Debug(message);
                    break;
                case AWSLogger.LogLevel.Info:
                    _trace.Info(message);
                    break;
                case AWSLogger.LogLevel.Warning:
                    _trace.Warn(message);
                    break;
                case AWSLogger.LogLevel.Error:
                    _trace.Error(message);
                    break;
            }
        }

        /// <summary>
        /// Serialize <paramref name="data"/> and calls <see cref="Log(AWSLogger.LogLevel, string)"/> method to save it as a string with the <paramref name="logLevel"/>.
        /// </summary>
        /// <param name="logLevel">Represents the log level which can be "info", "debug" "warning" or "error".</param>
        /// <param name="data">The data that needs to be serialized and logged.</param>
        public void Log(AWSLogger.LogLevel logLevel, object data)
        {
            // JObject.FromObject throws for values that do not serialize to a JSON object, such as
            // primitives or collections.
            Log(logLevel, JObject.FromObject(data).ToString());
        }

        /// <summary>
        /// Saves an <paramref name="exception"/> and <paramref name="logLevel"/>.
        /// </summary>
        /// <param name="logLevel">Represents the log level which can be "info", "debug" "warning" or "error".</param>
        /// <param name="exception">The exception that will be logged.</param>
        public void Log(AWSLogger.LogLevel logLevel, Exception exception)
        {
            switch (logLevel)
            {
                case AWSLogger.LogLevel.Debug:
                    // The message is empty so the trace output carries only the exception;
                    // unmatched levels are dropped here too.
                    _trace.Debug("", exception);
                    break;
                case AWSLogger.LogLevel.Info:
                    _trace.Info("", exception);
                    break;
                case AWSLogger.LogLevel.Warning:
                    _trace.Warn("", exception);
                    break;
                case AWSLogger.LogLevel.Error:
                    _trace.Error("", exception);
                    break;
            }
        }
    }
}
