/*
 * Declares log severities and a disposable logger with one method per severity, each optionally
 * taking an exception and string parameters, plus a Log taking the level.
 */
using System;

namespace Collector.Common.Interfaces
{
    public enum LogLevel
    {
        Debug,

        Info,

        /// <summary>
        /// Default has the same value as Info, so Warning is 2 and Error 3.
        /// </summary>
        Default = Info,

        Warning,

        Error
    }
    public interface ITrace : IDisposable
    {
        void Debug(string msg, string[] parameters = null);
        void Debug(string msg, Exception ex, string[] parameters = null);
        void Info(string msg, string[] parameters = null);
        void Info(string msg, Exception ex, string[] parameters = null);
        void Warn(string msg, string[] parameters = null);
        void Warn(string msg, Exception ex, string[] parameters = null);
        void Error(string msg, string[] parameters = null);
        void Error(string msg, Exception ex, string[] parameters = null);
        void Log(LogLevel level, string msg, string[] parameters = null);
        void Log(LogLevel level, string msg, Exception ex, string[] parameters = null);
        string[] LogFiles { get; }
    }
}
