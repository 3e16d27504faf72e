/*
 * Adapts the collector library's ILogger onto the host's ITrace. Every call is routed by level to
 * the matching trace method of one ContextLogger tagged NutanixAdapter. Three overloads cover
 * plain messages, objects rendered as JSON, and exceptions. The adaptor creates one instance and
 * shares it with its client factory and all collectors.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using LogLevel = GartaTro.Collector.Nutanix.Utilities.Logging.LogLevel;
using Newtonsoft.Json.Linq;
using System;

namespace GartaTro.AssetType.Nutanix
{
    /// <summary>
    /// Represents a Nutanix logger that implements the ILogger interface.
    /// </summary>
    internal class NutanixLogger : ILogger
    {
        /// <summary>
        /// Holds the ContextLogger wrapper, not the trace passed in, so Dispose acts on that
        /// wrapper.
        /// </summary>
        private ITrace _trace;

        /// <summary>
        /// Initializes a new instance of the NutanixLogger class.
        /// This constructor initializes a Nutanix logger instance with the specified trace.
        /// </summary>
        /// <param name="trace">The trace context to be used for logging.</param>
        public NutanixLogger(ITrace trace)
        {
            _trace = new ContextLogger(trace, "NutanixAdapter");
        }

        /// <summary>
        /// Disposes the NutanixLogger and releases its resources.
        /// </summary>
        public void Dispose()
        {
            _trace.Dispose();
        }

        /// <summary>
        /// Logs a message with the specified log level.
        /// </summary>
        /// <param name="logLevel">The level of logging for the message.</param>
        /// <param name="message">The message to be logged.</param>
        public void Log(LogLevel logLevel, string message)
        {
            // Levels other than Debug, Info, Warn and Error fall to the default branch and are
            // dropped without any output.
            switch (logLevel)
            {
                case LogLevel.Debug:
                    _trace.Debug(message);
                    break;
                case LogLevel.Info:
                    _trace.Info(message);
                    break;
                case LogLevel.Warn:
                    _trace.Warn(message);
                    break;
                case LogLevel.Error:
                    _trace.Error(message);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Logs the specified data based on the logging level.
        /// </summary>
        /// <param name="logLevel">The level of logging.</param>
        /// <param name="data">The data to be logged.</param>
        public void Log(LogLevel logLevel, object data)
        {
            // The data must serialize to a JSON object. JObject.FromObject throws for values that
            // serialize to an array or a primitive, such as a list or a string, so those belong in
            // the string overload. The resulting indented JSON text is then routed by level like
            // any message.
            Log(logLevel, JObject.FromObject(data).ToString());
        }

        /// <summary>
        /// Logs a message with an exception, with the specified log level.
        /// </summary>
        /// <param name="logLevel">The level of logging for the message.</param>
        /// <param name="exception">The exception to be logged.</param>
        public void Log(LogLevel logLevel, Exception exception)
        {
            // Exceptions are written with an empty message, so the trace entry has no text of its
            // own beyond the exception. Unknown levels are dropped, as in the string overload.
            switch (logLevel)
            {
                case LogLevel.Debug:
                    _trace.Debug("", exception);
                    break;
                case LogLevel.Info:
                    _trace.Info("", exception);
                    break;
                case LogLevel.Warn:
                    _trace.Warn("", exception);
                    break;
                case LogLevel.Error:
                    _trace.Error("", exception);
                    break;
                default:
                    break;
            }
        }
    }
}
