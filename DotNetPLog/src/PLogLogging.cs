/*
 * Connects a native logging library to the managed ITrace interface in both directions. GetTrace
 * wraps the library's own logger handle in a PLogTrace. ToPLogTrace goes the other way: it gives
 * native code callbacks that forward into any other ITrace, then wraps the handle it gets back.
 * PLogTrace takes entries from its async base class, turns their level strings into integers 1–4
 * and passes them to the native Log. Its finalizer releases the handle.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DotNetPLog
{
    public class PLogLogging
    {
        [DllImport("PLogDll.dll", EntryPoint = "CreateLogger", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CreateLogger(LogFn logFn, GetFilesFn getFilesFn, EnableFn enableFn, DisposeFn disposeFn, IntPtr userData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void LogFn(IntPtr userData, int level, string message);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate string GetFilesFn(IntPtr userData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void EnableFn(IntPtr userData, bool enable);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void DisposeFn(IntPtr userData);

        [DllImport("PLogDll.dll", EntryPoint = "GetLogger", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetLogger();

        /// <summary>
        /// Converts native level codes; any code outside 1–4, such as 0 or 7, is logged as Info
        /// rather than rejected.
        /// </summary>
        static LogLevel ToLogLevel(int level)
        {
            switch (level)
            {
                case 1: return LogLevel.Debug;
                case 2: return LogLevel.Info;
                case 3: return LogLevel.Warning;
                case 4: return LogLevel.Error;
                default: return LogLevel.Info;
            }
        }

        internal static PLogTrace ToPLogTrace(ITrace trace)
        {
            // A trace that is already backed by a native logger is returned unchanged, so it never
            // gets a second native wrapper.
            if (trace is PLogTrace pLogTrace)
            {
                return pLogTrace;
            }
            // The userData argument is ignored because IntPtr.Zero is passed below; the lambda
            // captures trace instead.
            LogFn logFn = (_, level, message) =>
            {
                trace.Log(ToLogLevel(level), message, null);
            };
            // Log files are joined with commas, the same separator that PLogTrace.LogFiles splits
            // on.
            GetFilesFn getFilesFn = _ => string.Join(",", trace.LogFiles);
            // Enable and dispose requests from native code are accepted but have no effect on the
            // wrapped trace.
            EnableFn enableFn = (_, b) => { };
            DisposeFn disposeFn = _ => { };
            // The delegates are kept on the returned trace so they stay alive as long as it does.
            var result = new PLogTrace(CreateLogger(logFn, getFilesFn, enableFn, disposeFn, IntPtr.Zero));
            result.Callbacks = new object[] { logFn, getFilesFn, enableFn, disposeFn };
            return result;
        }

        /// <summary>
        /// Each call creates a new wrapper around the handle returned by GetLogger.
        /// </summary>
        public static ITrace GetTrace() => new PLogTrace(GetLogger());
    }

    /// <summary>
    /// Sends each entry queued by the async base class to a native logger through its handle.
    /// </summary>
    class PLogTrace : AsyncTraceBase
    {
        #region PLogDll.dll Interface
        [DllImport("PLogDll.dll", EntryPoint = "GetLogFiles", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        static extern string GetLogFiles(IntPtr logger);

        [DllImport("PLogDll.dll", EntryPoint = "Log", CallingConvention = CallingConvention.Cdecl)]
        static extern void Log(IntPtr logger, int level, [MarshalAs(UnmanagedType.LPWStr)] string message);

        [DllImport("PLogDll.dll", EntryPoint = "EnableLogger", CallingConvention = CallingConvention.Cdecl)]
        static extern void EnableLogger(IntPtr logger, bool enable);

        [DllImport("PLogDll.dll", EntryPoint = "ReleaseLogger", CallingConvention = CallingConvention.Cdecl)]
        static extern void ReleaseLogger(IntPtr loggers);
        #endregion
        /// <summary>
        /// The native logger handle; every native call gets it, and the finalizer releases it.
        /// </summary>
        public IntPtr LoggerPtr { get; }

        internal object[] Callbacks { get; set; }

        /// <summary>
        /// The cast selects the base constructor overload that takes a JObject, passing it null.
        /// </summary>
        public PLogTrace(IntPtr logger) : base((JObject)null)
        {
            LoggerPtr = logger;
        }

        /// <summary>
        /// Exceptions from the native release are swallowed, because an exception that escapes a
        /// finalizer ends the process.
        /// </summary>
        ~PLogTrace()
        {
            try
            {
                ReleaseLogger(LoggerPtr);
            }
            catch(Exception) { }
        }

        /// <summary>
        /// The reverse of ToLogLevel; an unknown level maps to 0, which ToLogLevel would read back
        /// as Info.
        /// </summary>
        static int FromLogLevel(LogLevel level)
        {
            switch(level)
            {
                case LogLevel.Debug: return 1;
                case LogLevel.Info: return 2;
                case LogLevel.Warning: return 3;
                case LogLevel.Error: return 4;
                default: return 0;
            }
        }

        protected override Task WriteOutput(LogEntry entry)
        {
            // The level arrives as a string and is parsed before conversion. The native call is
            // synchronous, so an already completed task is returned.
            Log(LoggerPtr, FromLogLevel(LogLevelFromString(entry.Level)), entry.Message);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null result from native code gives null, not an empty array; "a.log,b.log" gives two
        /// entries.
        /// </summary>
        public override string[] LogFiles => GetLogFiles(LoggerPtr)?.Split(',');
    }
}
