/*
 * Wraps another logger and prefixes every message with a bracketed context name before passing the
 * call on. Levels, exceptions and parameters reach the wrapped logger unchanged.
 */
using System;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Common.Trace
{
    /// <summary>
    /// Trace object that prepends a given context prefix to each log line it produces.
    /// </summary>
    public class ContextLogger : ITrace
    {
        private readonly ITrace _logger;
        private readonly string _contextName;

        public ContextLogger(ITrace logger, string context)
        {
            // A null logger is replaced by a VoidLogger, and a null context by an empty one, so
            // the members below need no null checks on use.
            _logger = logger ?? new VoidLogger();
            _contextName = context ?? "";
        }

        /// <summary>
        /// With context "sync", message "start" becomes "[sync] start". An empty context leaves the
        /// message as it is.
        /// </summary>
        private string ContextMsg(string msg) =>
            string.IsNullOrEmpty(_contextName) ? msg : $"[{_contextName}] {msg}";

        public void Debug(string msg, string[] parameters = null) =>
            _logger.Debug(ContextMsg(msg), parameters);

        public void Debug(string msg, Exception ex, string[] parameters = null) =>
            _logger.Debug(ContextMsg(msg), ex, parameters);

        /// <summary>
        /// The wrapped logger is not disposed here; it stays usable by others that share it.
        /// </summary>
        public void Dispose() { }

        public void Error(string msg, string[] parameters = null) =>
            _logger.Error(ContextMsg(msg), parameters);

        public void Error(string msg, Exception ex, string[] parameters = null) =>
            _logger.Error(ContextMsg(msg), ex, parameters);

        public void Log(LogLevel level, string msg, string[] parameters = null) =>
            _logger.Log(level, ContextMsg(msg), parameters);

        public void Log(LogLevel level, string msg, Exception ex, string[] parameters = null) =>
            _logger.Log(level, ContextMsg(msg), ex, parameters);

        public void Info(string msg, string[] parameters = null) =>
            _logger.Info(ContextMsg(msg), parameters);

        public void Info(string msg, Exception ex, string[] parameters = null) =>
            _logger.Info(ContextMsg(msg), ex, parameters);

        public void Warn(string msg, string[] parameters = null) =>
            _logger.Warn(ContextMsg(msg), parameters);

        public void Warn(string msg, Exception ex, string[] parameters = null) =>
            _logger.Warn(ContextMsg(msg), ex, parameters);

        public string[] LogFiles => _logger.LogFiles;

        public LogLevel MinLogLevel
        {
            // Reads and writes the wrapped logger's level. Changing it here changes it for every
            // user of that logger.
            get { return _logger?.MinLogLevel ?? LogLevel.Info; }
            set
            {
                if (_logger != null) _logger.MinLogLevel = value;
            }
        }
    }
}
