/*
 * Base for loggers that queue entries and write them on one background worker. The public Debug,
 * Info, Warn, Error and Log calls all reach WriteLine. It drops entries below MinLogLevel, appends
 * exception details and adds a LogEntry to a blocking queue. The worker started by the constructor
 * takes entries in order, waits for WriteOutput on each, and calls Flush whenever the queue is
 * empty. Subclasses supply WriteOutput and may override Flush and LogFiles. Dispose marks the
 * queue complete: later entries are ignored, and the worker stops once the queue is drained.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Common.Trace
{
    public abstract class AsyncTraceBase : ITrace
    {
        /// <summary>
        /// One formatted entry. Its timestamp is taken when the entry is queued, not when it is
        /// written.
        /// </summary>
        protected class LogEntry
        {
            public DateTime Timestamp { get; }
            public string Level { get; }
            public string Message { get; }
            public string TimeStampString => Timestamp.ToString("yyyy-MM-ddTHH:mm:ss.fff");

            /// <summary>
            /// Continuation lines of a multi-line message are indented with spaces, so they sit to
            /// the right of the timestamp and level columns.
            /// </summary>
            public string Line =>
                TimeStampString + " [" + Level + "] " + Message.Replace("\n", "\n                                ");

            public LogEntry(string level, string msg, string[] parameters)
            {
                Timestamp = DateTime.UtcNow;
                Level = level;
                Message = msg;
                // Parameters are appended in braces. For example, message "m" with parameters a
                // and b becomes "m { a, b}".
                if (parameters != null && parameters.Any())
                    Message += " { " + string.Join(", ", parameters) + "}";
            }
        }

        public JObject Config { get; }

        protected AsyncTraceBase(JObject config)
        {
            Config = config;

            // With no config, the level comes from a command-line argument such as
            // "minloglevel=warn", matched case-insensitively. With a config, it comes from its
            // MinLogLevel key.
            if (config == null)
                MinLogLevel = LogLevelFromString(
                    Environment.GetCommandLineArgs()
                        .FirstOrDefault(s => s.ToLower().StartsWith("minloglevel="))
                        ?.Substring("minloglevel=".Length));
            else
            {
                config.TryGetValue("MinLogLevel", out var loglevel);
                MinLogLevel = LogLevelFromString(loglevel?.ToString());
            }

            _cancellationToken = new CancellationTokenSource();
            _logEntriesQueue = new BlockingCollection<LogEntry>();
            // The worker starts last, after the queue and token it reads have been created.
            ThreadPool.QueueUserWorkItem(ThreadProc, this);
        }

        private static void ThreadProc(object stateInfo)
        {
            ((AsyncTraceBase)stateInfo).LogThreadProc();
        }

        ~AsyncTraceBase()
        {
            Dispose(true);
        }

        protected static LogLevel LogLevelFromString(string level)
        {
            if (level == null)
                return LogLevel.Info;

            // Matching ignores case and surrounding spaces. Null and unknown text both fall back
            // to Info.
            switch (level.ToUpper().Trim())
            {
                case "DEBUG": case "D": return LogLevel.Debug;
                case "INFO": case "INFORMATION": case "I": return LogLevel.Info;
                case "WARN": case "WARNING": case "W": return LogLevel.Warning;
                case "ERROR": case "E": return LogLevel.Error;
            }
            return LogLevel.Info;
        }

        protected static string LogLevelToString(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Debug: return "DEBUG";
                // The names are padded to five characters so the columns line up in the written
                // lines.
                case LogLevel.Info: return "INFO ";
                case LogLevel.Warning: return "WARN ";
                case LogLevel.Error: return "ERROR";
            }
            return "?????";
        }

        public LogLevel MinLogLevel { get; set; }

        protected abstract Task WriteOutput(LogEntry logEntry);

        protected virtual Task Flush() => Task.CompletedTask;

        private void LogThreadProc()
        {
            foreach (var logEntry in _logEntriesQueue.GetConsumingEnumerable(_cancellationToken.Token))
            {
                // The returned task is waited for, so each write finishes before the next entry
                // starts.
                WriteOutput(logEntry).Wait();
                // Flush runs only when the queue is momentarily empty, so a burst of entries is
                // flushed once rather than after each write.
                if (_logEntriesQueue.Count == 0)
                    Flush().Wait();
            }
        }

        /// <summary>
        /// Builds details recursively. An InvalidOperationException with message "x" and no inner
        /// exception yields [InvalidOperationException: "x" ]. An AggregateException lists each
        /// inner exception inside braces.
        /// </summary>
        private static string ExceptionDetails(Exception ex)
        {
            if (ex == null)
                return string.Empty;
            if (!(ex is AggregateException))
                return $"[{ex.GetType().Name}: \"{ex.Message}\" {ExceptionDetails(ex.InnerException)}]";
            var aggregate = (AggregateException) ex;
            var errors = $"[{aggregate.GetType().Name}: \"{aggregate.Message}\" {{";
            errors = aggregate.InnerExceptions.Aggregate(errors, (current, inner) => current + ExceptionDetails(inner));
            return errors + "}";
        }

        private void WriteLine(LogLevel level, string msg, Exception ex, string[] parameters = null)
        {
            // Entries below MinLogLevel in the enum's order are dropped before any formatting work
            // is done.
            if (level < MinLogLevel)
                return;
            if (ex != null)
            {
                msg += " " + ExceptionDetails(ex);
                // The stack trace is added only when the logger itself is at Debug level.
                if (MinLogLevel == LogLevel.Debug)
                    msg += "\r\n" + ex.StackTrace;
            }

            // After Dispose, adding is complete and entries are silently discarded. Add can still
            // throw if completion happens between this check and the call, so that exception is
            // swallowed.
            if (!_logEntriesQueue.IsAddingCompleted)
            {
                try
                {
                    _logEntriesQueue.Add(new LogEntry(LogLevelToString(level), msg, parameters));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        public void Debug(string msg, string[] parameters = null)
        {
            Log(LogLevel.Debug, msg, null, parameters);
        }

        public void Debug(string msg, Exception ex, string[] parameters = null)
        {
            Log(LogLevel.Debug, msg, ex, parameters);
        }

        public void Info(string msg, string[] parameters = null)
        {
            Log(LogLevel.Info, msg, null, parameters);
        }

        public void Info(string msg, Exception ex, string[] parameters = null)
        {
            Log(LogLevel.Info, msg, ex, parameters);
        }

        public void Warn(string msg, string[] parameters = null)
        {
            Log(LogLevel.Warning, msg, null, parameters);
        }

        public void Warn(string msg, Exception ex, string[] parameters = null)
        {
            Log(LogLevel.Warning, msg, ex, parameters);
        }

        public void Error(string msg, string[] parameters = null)
        {
            Log(LogLevel.Error, msg, null, parameters);
        }

        public void Error(string msg, Exception ex, string[] parameters = null)
        {
            Log(LogLevel.Error, msg, ex, parameters);
        }

        public void Log(LogLevel level, string msg, string[] parameters = null)
        {
            WriteLine(level, msg, null, parameters);
        }

        public void Log(LogLevel level, string msg, Exception ex, string[] parameters = null)
        {
            WriteLine(level, msg, ex, parameters);
        }


        public virtual string[] LogFiles => Array.Empty<string>();

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            if (!disposing)
                return;

            // Completing the queue lets the worker loop end once the remaining entries are
            // written.
            _logEntriesQueue.CompleteAdding();
            _disposed = true;
        }

        private readonly CancellationTokenSource _cancellationToken;
        private readonly BlockingCollection<LogEntry> _logEntriesQueue;
        private bool _disposed;
    }
}
