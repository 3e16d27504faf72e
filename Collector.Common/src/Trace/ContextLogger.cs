/*
 * Wraps another ITrace so that every message passes through one formatting step before being
 * forwarded unchanged with its parameters and exception. A null inner logger becomes a VoidLogger,
 * so calls never fail on a missing target and simply produce no output. The wrapper owns no
 * resources of its own. Disposing it therefore leaves the inner logger open, and its list of log
 * files is the inner logger's list.
 */
namespace Collector.Common.Trace
{
    using Collector.Common.Interfaces;
    using System;
    /// <summary>
    /// A logger wrapper, prefixing all messages with a given context.
    /// </summary>
    public class ContextLogger : ITrace
    {
        private readonly ITrace _logger;
        private readonly string _contextName;

        /// <summary>
        /// Both arguments may be null: a null logger is replaced by a discarding VoidLogger and a
        /// null context by an empty string, which turns the prefix off.
        /// </summary>
        public ContextLogger(ITrace logger, string context)
        {
            _logger = logger ?? new VoidLogger();
            _contextName = context ?? "";
        }

        private string ContextMsg(string msg)
        {
            // With context "Net" and message "timeout" the forwarded text is "[Net] timeout"; an
            // empty context passes the message through untouched, with no brackets or leading
            // space.
            return _contextName?.Length > 0 ? $"[{_contextName}] {msg}" : msg;
        }

        #region ITrace Implementation
        public void Debug(string msg, string[] parameters = null)
        {
            _logger.Debug(ContextMsg(msg), parameters);
        }

        public void Debug(string msg, Exception ex, string[] parameters = null)
        {
            _logger.Debug(ContextMsg(msg), ex, parameters);
        }

        /// <summary>
        /// Deliberately empty: the inner logger is shared and stays owned by whoever created it, so
        /// it must be disposed separately.
        /// </summary>
        public void Dispose()
        {
        }

        public void Error(string msg, string[] parameters = null)
        {
            _logger.Error(ContextMsg(msg), parameters);
        }

        public void Error(string msg, Exception ex, string[] parameters = null)
        {
            _logger.Error(ContextMsg(msg), ex, parameters);
        }

        public void Log(LogLevel level, string msg, string[] parameters = null)
        {
            _logger.Log(level, ContextMsg(msg), parameters);
        }

        public void Log(LogLevel level, string msg, Exception ex, string[] parameters = null)
        {
            _logger.Log(level, ContextMsg(msg), ex, parameters);
        }

        public void Info(string msg, string[] parameters = null)
        {
            _logger.Info(ContextMsg(msg), parameters);
        }

        public void Info(string msg, Exception ex, string[] parameters = null)
        {
            _logger.Info(ContextMsg(msg), ex, parameters);
        }

        public void Warn(string msg, string[] parameters = null)
        {
            _logger.Warn(ContextMsg(msg), parameters);
        }

        public void Warn(string msg, Exception ex, string[] parameters = null)
        {
            _logger.Warn(ContextMsg(msg), ex, parameters);
        }

        /// <summary>
        /// Read straight from the inner logger, so any flushing or file creation that logger does
        /// on this call happens here too.
        /// </summary>
        public string[] LogFiles => _logger.LogFiles;
        #endregion
    }
}
