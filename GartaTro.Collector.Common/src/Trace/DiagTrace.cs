/*
 * Writes each call straight to System.Diagnostics.Trace on the caller's thread, with no queue.
 * MinLogLevel is stored but not consulted by any write method, so every level is written.
 */
using System;
using System.Diagnostics;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Common.Trace
{
    /// <summary>
    /// Wrapper for System.Diagnostics.Trace.
    /// </summary>
    public class DiagTrace : ITrace
    {
        private static string FormatMessage(string type, string msg, string[] parameters)
        {
            // With type "warn" and message "m", the line is "[WARN]: m". With parameters a and b,
            // it becomes "[WARN]: m { a, b }".
            return parameters == null ? $"[{type.ToUpper()}]: {msg}" : $"[{type.ToUpper()}]: {msg} {{ {string.Join(", ", parameters)} }}";
        }

        public void Debug(string msg, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine( FormatMessage("DEBUG", msg, parameters));
        }

        public void Debug(string msg, Exception ex, string[] parameters = null)
        {
            // Every exception overload reads ex directly, so ex must not be null. The type name,
            // message and stack trace are appended to the message.
            System.Diagnostics.Trace.WriteLine( FormatMessage("DEBUG", $"{msg} {ex.GetType().Name} {ex.Message} {ex.StackTrace}", parameters) );
        }

        public void Error(string msg, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("ERROR", msg, parameters));
        }

        public void Error(string msg, Exception ex, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("ERROR", $"{msg} {ex.GetType().Name} {ex.Message} {ex.StackTrace}", parameters));
        }

        public void Info(string msg, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("INFO", msg, parameters));
        }

        public void Info(string msg, Exception ex, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("INFO", $"{msg} {ex.GetType().Name} {ex.Message} {ex.StackTrace}", parameters));
        }

        public void Warn(string msg, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("WARN", msg, parameters));
        }

        public void Warn(string msg, Exception ex, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("WARN", $"{msg} {ex.GetType().Name} {ex.Message} {ex.StackTrace}", parameters));
        }

        public void Log(LogLevel level, string msg, string[] parameters = null)
        {
            // The tag comes from the enum name, so Log(LogLevel.Warning, …) is tagged "[WARNING]",
            // while Warn is tagged "[WARN]".
            System.Diagnostics.Trace.WriteLine(FormatMessage(level.ToString(), msg, parameters));
        }

        public void Log(LogLevel level, string msg, Exception ex, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage(level.ToString(), $"{msg} {ex.GetType().Name} {ex.Message} {ex.StackTrace}", parameters));
        }

        /// <summary>
        /// Returns an empty list, this class cannot provide any log files
        /// </summary>
        public string[] LogFiles {
            get
            {
                // A new empty array is returned on each read.
                return new string[0];
            }
        }

        public LogLevel MinLogLevel { get; set; }

        public void Dispose()
        {
        }        
    }
}
