/*
 * Implements ITrace by building each message from a level prefix, optional exception details and
 * parameters, then passing it to the native PLogDll library, which also reports the trace file
 * path. Debug messages and exception stack traces are written only when debug logging was switched
 * on at construction. That happens through a MinLogLevel=debug command-line argument or, failing
 * that, a MinLogLevel custom setting in the configuration. Info, Warn and Error always write, and
 * Log routes a LogLevel to the matching method.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;

namespace SeltaRio.Utility.TraceLog
{
    [ExcludeFromCodeCoverage]
    public class TargetManagerTraceLog : ITrace, IDisposable
    {
        /// <summary>
        /// Set once in the constructor; it gates both Debug messages and the stack trace added to
        /// exception messages.
        /// </summary>
        private bool _enableDebug;

        private const string DebugPrefix = "[DEBUG] ";
        private const string InfoPrefix =  "[INFO ] ";
        private const string WarningPrefix = "[WARN ] ";
        private const string ErrorPrefix = "[ERROR] ";

        /// <summary>
        /// These are native entry points; a missing PLogDll.dll raises DllNotFoundException on the
        /// first call, not at construction.
        /// </summary>
        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void TraceInfo([MarshalAs(UnmanagedType.LPWStr)] string msg);

        [DllImport("PLogDll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetTraceFilename();

        public LogLevel MinLogLevel { get; set; }

        public TargetManagerTraceLog(IMetaConfiguration configuration)
        {
            var args = Environment.GetCommandLineArgs().ToList();
            args.ForEach(arg =>
            {
                // The prefix match is case-sensitive and the value is compared ignoring case, so
                // MinLogLevel=Debug enables debug. When the argument appears more than once, the
                // last one decides.
                if (arg.StartsWith("MinLogLevel="))
                {
                    _enableDebug = arg.Split('=')[1].ToLower() == "debug";
                }
            });

            // The configuration is read only when the command line did not enable debug, so it can
            // switch debug on but never off.
            if (!_enableDebug && configuration != null)
            {
                if (configuration.CustomSettings.TryGetValue("MinLogLevel", out var logLevel))
                {
                    _enableDebug = logLevel?.ToLower() == "debug";
                }
            }
        }

        /// <summary>
        /// Gets the exception details
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <returns>Exception details</returns>
        private static string ExceptionDetails(Exception ex)
        {
            if (ex == null)
            {
                return string.Empty;
            }

            // Build type and message and recursively process inner exception
            if (!(ex is AggregateException aggregateEx))
            {
                // Example: an InvalidOperationException with message A wrapping an IOException
                // with message B gives [InvalidOperationException: "A" [IOException: "B" ]].
                return $"[{ex.GetType().Name}: \"{ex.Message}\" {ExceptionDetails(ex.InnerException)}]";
            }

            // Format the aggregate exception to enumerate the inner exceptions
            string result = $"[{aggregateEx.GetType().Name}: \"{aggregateEx.Message}\" {{";

            // Each inner exception of an AggregateException is formatted in turn and appended
            // inside braces, and each one may recurse into its own inner exceptions.
            result = aggregateEx.InnerExceptions.Aggregate(result, (current, inner) => current + ExceptionDetails(inner));

            result += "}]";
            return result;
        }

        private string FormatMsg(string msg, Exception ex, string[] parameters)
        {
            if (ex != null)
            {
                msg += " - Exception: " + ExceptionDetails(ex);

                if (_enableDebug)
                {
                    // The stack trace starts on a new line, so in debug mode one log entry can
                    // span several lines.
                    msg += "\r\n" + ex.StackTrace;
                }
            }

            if (parameters != null && parameters.Any())
            {
                // Example: Info("Started", new[] { "a", "b" }) writes "[INFO ] Started { a, b}".
                msg += " { " + string.Join(", ", parameters) + "}";
            }

            return msg;
        }

        public void Debug(string msg, string[] parameters = null)
        {
            if (_enableDebug)
            {
                TraceInfo(FormatMsg(DebugPrefix + msg, null, parameters));
            }
        }

        public void Debug(string msg, Exception ex, string[] parameters = null)
        {
            if (_enableDebug)
            {
                TraceInfo(FormatMsg(DebugPrefix + msg, ex, parameters));
            }
        }

        public void Dispose()
        {
        }

        public void Error(string msg, string[] parameters = null)
        {
            TraceInfo(FormatMsg(ErrorPrefix + msg, null, parameters));
        }

        public void Error(string msg, Exception ex, string[] parameters = null)
        {
            TraceInfo(FormatMsg(ErrorPrefix + msg, ex, parameters));
        }

        public void Info(string msg, string[] parameters = null)
        {
            TraceInfo(FormatMsg(InfoPrefix + msg, null, parameters));
        }

        public void Info(string msg, Exception ex, string[] parameters = null)
        {
            TraceInfo(FormatMsg(InfoPrefix + msg, ex, parameters));
        }

        public void Warn(string msg, string[] parameters = null)
        {
            TraceInfo(FormatMsg(WarningPrefix + msg, null, parameters));
        }

        public void Warn(string msg, Exception ex, string[] parameters = null)
        {
            TraceInfo(FormatMsg(WarningPrefix + msg, ex, parameters));
        }

        public void Log(LogLevel level, string msg, string[] parameters = null)
        {
            Log(level, msg, null, parameters);
        }

        public void Log(LogLevel level, string msg, Exception ex, string[] parameters = null)
        {
            switch (level)
            {
                case LogLevel.Debug:
                    this.Debug(msg, ex, parameters);
                    break;
                case LogLevel.Info:
                    Info(msg, ex, parameters);
                    break;
                case LogLevel.Warning:
                    Warn(msg, ex, parameters);
                    break;
                case LogLevel.Error:
                    Error(msg, ex, parameters);
                    break;
                default:
                    // Any LogLevel value other than the four handled ones throws instead of being
                    // dropped.
                    throw new ArgumentOutOfRangeException(nameof(level), level, null);
            }
        }

        public string[] LogFiles
        {
            get
            {
                // The native call returns a pointer to a UTF-16 path. A null pointer means there
                // is no trace file, and the result is then an empty array, not null.
                var filenamePtr = GetTraceFilename();
                if (filenamePtr != IntPtr.Zero)
                {
                    var logFile = Marshal.PtrToStringUni(filenamePtr);
                    return new[] { logFile };
                }
                else
                {
                    return Array.Empty<string>();
                }
            }
        }
    }
}
