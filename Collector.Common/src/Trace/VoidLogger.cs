/*
 * Implements ITrace by discarding every message, so it can stand in wherever a logger is required
 * but no output is wanted. Holding nothing, it needs no disposal and reports no log files.
 * ContextLogger uses it in place of a null inner logger.
 */
using Collector.Common.Interfaces;
using System;

namespace Collector.Common.Trace
{
    public class VoidLogger : ITrace
    {
        public void Debug(string msg, String[] parameters = null)
        {
        }

        public void Debug(string msg, Exception ex, String[] parameters = null)
        {
        }

        public void Dispose()
        {
        }

        public void Error(string msg, String[] parameters = null)
        {
        }

        public void Error(string msg, Exception ex, String[] parameters = null)
        {
        }

        public void Info(string msg, String[] parameters = null)
        {
        }

        public void Info(string msg, Exception ex, String[] parameters = null)
        {
        }

        public void Warn(string msg, String[] parameters = null)
        {
        }

        public void Warn(string msg, Exception ex, String[] parameters = null)
        {
        }

        public void Log(LogLevel level, string msg, string[] parameters = null)
        {
        }

        public void Log(LogLevel level, string msg, Exception ex, string[] parameters = null)
        {
        }

        /// <summary>
        /// Returns a new empty array on each read, never null, so callers can enumerate it without
        /// checking.
        /// </summary>
        public string[] LogFiles => new String[0];
    }
}
