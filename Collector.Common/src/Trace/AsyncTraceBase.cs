/*
 * A logger base that decouples callers from output. Each log call filters by minimum level,
 * formats a timestamped line and queues it. One background worker then writes the queued lines in
 * order through the subclass's WriteOutput. The worker starts in the constructor on the thread
 * pool and blocks on the queue for the object's lifetime, calling Flush whenever it has emptied
 * the queue. Dispose, or the finalizer, closes the queue to new entries, and the worker then
 * drains what is left and ends.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;

namespace Collector.Common.Trace
{
    public abstract class AsyncTraceBase : ITrace
    {    
        protected abstract Task WriteOutput( string line );

        protected AsyncTraceBase( JObject config )
        {
            Config = config;
            // A missing config, or a missing MinLogLevel key, means Info. The value goes through
            // LogLevelFromString, so unknown text also means Info.
            _minLogLevel = config == null || !config.ContainsKey("MinLogLevel")? LogLevel.Info : LogLevelFromString( config["MinLogLevel"].ToObject<string>());
            _cancellationToken = new CancellationTokenSource();
            _logEntriesQueue = new BlockingCollection<LogEntry>();
            // The worker is started last, after the queue exists, because it reads
            // _logEntriesQueue as soon as it runs.
            ThreadPool.QueueUserWorkItem(ThreadProc, this);
        }

        private static void ThreadProc(Object stateInfo)
        {
            ((AsyncTraceBase)stateInfo).LogThreadProc();
        }

        /// <summary>
        /// Calls Dispose(true), so the queue is closed and the worker can end even if Dispose was
        /// never called.
        /// </summary>
        ~AsyncTraceBase()
        {
            Dispose(true);
        }

        public JObject Config { get; }

        private static LogLevel LogLevelFromString( string level )
        {
            if( level == null ) {
                return LogLevel.Info;
            }

            // Matching ignores case and surrounding spaces, so " warn " gives Warning. Any other
            // text gives Info.
            switch( level.ToUpper().Trim() ) {
                case "D": 
                case "DEBUG": 
                    return LogLevel.Debug;
                case "I":
                case "INFO":
                case "INFORMATION":
                    return LogLevel.Info;
                case "W":
                case "WARN":
                case "WARNING":
                    return LogLevel.Warning;
                case "E":
                case "ERROR":
                    return LogLevel.Error;
                default:
                    return LogLevel.Info;
            }
        }
        private static string LogLevelToString( LogLevel level)
        {
            // Names are padded to five characters, so message text starts at the same column in
            // every line.
            switch( level ) {
                case LogLevel.Debug:
                    return "DEBUG";
                case LogLevel.Info:
                    return "INFO ";
                case LogLevel.Warning:
                    return "WARN ";
                case LogLevel.Error:
                    return "ERROR";
            }

            return "?????";
        }

        public string MinLogLevel
        {
            get => LogLevelToString(_minLogLevel);
            // The level can be changed at any time. Entries already queued are not filtered again.
            set => _minLogLevel = LogLevelFromString(value);
        }
        
        protected virtual Task Flush() => Task.CompletedTask;

        private class LogEntry
        {
            public readonly string Line;

            public LogEntry(string level, string msg, string[] parameters)
            {
                // The timestamp is UTC. The prefix is 23 timestamp characters, a space and
                // "[LEVEL] " of 8 characters, 32 in all, so continuation lines of a multi-line
                // message are indented by 32 spaces to line up under the first line. A null msg
                // throws NullReferenceException from Replace.
                Line = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fff") + " " + "[" + level + "] " + msg.Replace("\n", "\n" + new String(' ', 32));
                if (parameters != null)
                {
                    Line += " { " + string.Join(", ", parameters) + "}";
                }
            }
        }

        private LogLevel _minLogLevel;

        private readonly CancellationTokenSource _cancellationToken;
        private readonly BlockingCollection<LogEntry> _logEntriesQueue;
        private bool _disposed;

        private void LogThreadProc()
        {
            // The loop ends once CompleteAdding has been called and the queue is empty.
            foreach( var e in _logEntriesQueue.GetConsumingEnumerable(_cancellationToken.Token) ) {
                // Each write completes before the next entry is taken, so lines keep their order.
                WriteOutput( e.Line ).Wait();
                // Flushing only when the queue is empty batches the flushes during bursts.
                if( _logEntriesQueue.Count == 0 ) {
                    Flush().Wait();
                }
            }
        }

        private static string ExceptionDetails( Exception ex )
        {
            if( ex == null ) {
                return string.Empty;
            }

            // A non-aggregate exception nests its inner chain, for example
            // [InvalidOperationException: "a" [IOException: "b" ]].
            if( !(ex is AggregateException ax) ) {
                return $"[{ex.GetType().Name}: \"{ex.Message}\" {ExceptionDetails(ex.InnerException)}]";
            }

            // An AggregateException lists the details of each inner exception, concatenated,
            // inside braces.
            var ret = $"[{ax.GetType().Name}: \"{ax.Message}\" {{";
            ret = ax.InnerExceptions.Aggregate(ret, (current, inner) => current + ExceptionDetails(inner));
            return ret + "}";
        }

        private void WriteLine(LogLevel level, string msg, Exception ex, string[] parameters = null)
        {
            // The comparison is on the enum values, so entries whose level ranks below the minimum
            // are dropped before any formatting.
            if (level < _minLogLevel)
            {
                return;
            }

            if (ex != null)
            {
                msg += " " + ExceptionDetails(ex);
                // The stack trace is added only when the minimum level is Debug.
                if (_minLogLevel == LogLevel.Debug)
                {
                    msg += "\r\n" + ex.StackTrace;
                }
            }

            // Entries arriving after Dispose are dropped, including when CompleteAdding runs
            // between this check and the Add call.
            if( !_logEntriesQueue.IsAddingCompleted ) {
                try {
                    _logEntriesQueue.Add(new LogEntry(LogLevelToString(level), msg, parameters));
                } catch( InvalidOperationException ) {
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

        /// <summary>
        /// Empty unless a subclass overrides it.
        /// </summary>
        public virtual string[] LogFiles { get; } = Array.Empty<string>();


        public virtual void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer also passes true, so both paths close the queue, and only once. Dispose
        /// returns without waiting for the queued lines to be written.
        /// </summary>
        protected virtual void Dispose( bool disposing ) {
            if( _disposed || !disposing ) {
                return;
            }

            _logEntriesQueue.CompleteAdding();
            _disposed = true;
        }
    }
}
