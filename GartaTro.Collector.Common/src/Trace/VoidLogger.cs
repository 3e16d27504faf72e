/*
 * An ITrace whose methods all do nothing. ContextLogger substitutes it when it is given no logger.
 */
using System;
using GartaTro.Collector.Common.Interfaces;


namespace GartaTro.Collector.Common.Trace
{
    /// <summary>
    /// Logger that does nothing.  Used to dump the logging information into nothingness when one isn't
    ///  provided.
    /// </summary>
    public class VoidLogger : ITrace
    {
        public void Debug(string msg, string[] parameters = null) { }

        public void Debug(string msg, Exception ex, string[] parameters = null) { }

        public void Dispose() { }

        public void Error(string msg, string[] parameters = null) { }

        public void Error(string msg, Exception ex, string[] parameters = null) { }

        public void Info(string msg, string[] parameters = null) { }

        public void Info(string msg, Exception ex, string[] parameters = null) { }

        public void Warn(string msg, string[] parameters = null) { }

        public void Warn(string msg, Exception ex, string[] parameters = null) { }

        public void Log(LogLevel level, string msg, string[] parameters = null) { }

        public void Log(LogLevel level, string msg, Exception ex, string[] parameters = null) { }

        /// <summary>
        /// Returns a new empty array on each read.
        /// </summary>
        public string[] LogFiles => new string[0];

        /// <summary>
        /// Holds whatever level is set; nothing in this class reads it.
        /// </summary>
        public LogLevel MinLogLevel { get; set; }
    }
}
