/*
 * A synchronous logger that writes every call straight to System.Diagnostics.Trace, with no queue,
 * level filter or timestamp. Each line is the upper-cased level in brackets, then the message and,
 * when given, the parameters in braces. The overloads that take an exception append its type name,
 * message and stack trace.
 */
using System;
using System.Diagnostics;
using Collector.Common.Interfaces;

namespace Collector.Common.Trace
{
    public class DiagTrace : ITrace
    {
        private string FormatMessage( string type, string msg, string[] parameters )
        {
            // Example: ("info", "started", ["a", "b"]) gives "[INFO]: started { a, b }". With null
            // parameters, the braces are left out.
            return parameters == null ? $"[{type.ToUpper()}]: {msg}" 
                                :
                   $"[{type.ToUpper()}]: {msg} {{ { string.Join(", ", parameters) } }}";
        }

        public void Debug(string msg, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("DEBUG",  msg, parameters));
        }

        public void Debug(string msg, Exception ex, string[] parameters = null)
        {
           // ex must not be null, because ex.GetType() on null throws NullReferenceException. The
           // same holds for every overload that takes an exception.
           System.Diagnostics.Trace.WriteLine(FormatMessage("DEBUG",  msg + " " + ex.GetType().Name + " " + ex.Message 
                                                                                                + " " + ex.StackTrace, parameters));
        }

        public void Error(string msg, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("ERROR", msg, parameters));
        }

        public void Error(string msg, Exception ex, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("ERROR", msg + " " + ex.GetType().Name + " " + ex.Message
                                                                                                                + " " + ex.StackTrace, parameters));
        }

        public void Info(string msg, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("INFO", msg, parameters));
        }

        public void Info(string msg, Exception ex, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("INFO", msg + " " + ex.GetType().Name + " " + ex.Message
                                                                                                                + " " + ex.StackTrace, parameters));
        }

        public void Warn(string msg, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("WARN", msg, parameters));
        }

        public void Warn(string msg, Exception ex, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage("WARN", msg + " " + ex.GetType().Name + " " + ex.Message
                                                                                                                + " " + ex.StackTrace, parameters));
        }
        public void Log(LogLevel level, string msg, string[] parameters = null)
        {
            // The label is the enum name upper-cased, so LogLevel.Warning prints as [WARNING],
            // while Warn prints [WARN].
            System.Diagnostics.Trace.WriteLine(FormatMessage(level.ToString(), msg, parameters));
        }

        public void Log(LogLevel level, string msg, Exception ex, string[] parameters = null)
        {
            System.Diagnostics.Trace.WriteLine(FormatMessage(level.ToString(), msg + " " + ex.GetType().Name + " " + ex.Message
                                                                                                                + " " + ex.StackTrace, parameters));
        }

        /// <summary>
        /// Always empty.
        /// </summary>
        public string[] LogFiles { get; } = new string[0];
        /// <summary>
        /// This class holds nothing to release, so Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
