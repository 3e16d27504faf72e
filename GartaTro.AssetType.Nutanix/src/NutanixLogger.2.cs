/*
 * Adapts the Nutanix SDK's logging interface to the collector's trace and tags every message with
 * the NutanixAdapter context. Each overload maps the four SDK levels to the matching trace method.
 */
using System;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using Newtonsoft.Json.Linq;
using LogLevelNutanix = GartaTro.Collector.Nutanix.Utilities.Logging.LogLevel;

namespace GartaTro.AssetType.Nutanix
{
    internal class NutanixLogger : ILogger
    {
        private ITrace _trace;

        public NutanixLogger(ITrace trace)
        {
            _trace = new ContextLogger(trace, "NutanixAdapter");

        }

        /// <summary>
        /// Disposal passes to the wrapped ContextLogger through its IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)this._trace).Dispose();
        }

        public void Log(LogLevel logLevel, string message)
        {
            // Levels other than Debug, Information, Warning and Error are dropped silently.
            switch (logLevel)
            {
                case LogLevelNutanix.Debug:
                    _trace.Debug(message);
                    break;
                case LogLevelNutanix.Information:
                    _trace.Info(message);
                    break;
                case LogLevelNutanix.Warning:
                    _trace.Warn(message);
                    break;
                case LogLevelNutanix.Error:
                    _trace.Error(message);
                    break;
                default: break;
            }
        }
        /// <summary>
        /// The data is serialized with JObject.FromObject and logged as indented JSON text.
        /// Json.NET throws if the data serializes to something other than a JSON object, such as an
        /// array.
        /// </summary>
        public void Log(LogLevel logLevel, object data)
        {
            Log(logLevel, JObject.FromObject(data).ToString());

        }

        /// <summary>
        /// The exception is logged with an empty message, so the trace entry carries only the
        /// exception; unknown levels drop it.
        /// </summary>
        public void Log(LogLevel logLevel, Exception exception)
        {
            switch (logLevel)
            {
                case LogLevelNutanix.Debug:
                    _trace.Debug("", exception);
                    break;
                case LogLevelNutanix.Information:
                    _trace.Info("", exception);
                    break;
                case LogLevelNutanix.Warning:
                    _trace.Warn("", exception);
                    break;
                case LogLevelNutanix.Error:
                    _trace.Error("", exception);
                    break;
                default:
                    break;
            }
        }
    }
}
