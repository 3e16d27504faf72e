using System;

namespace GartaTro.Collector.Common.Interfaces;

/// <summary>
/// Ordered by severity; Default is the same value as Info.
/// </summary>
public enum LogLevel
{
    Debug,
    Info,
    Warning,
    Error,
    Default = Info,
    // Other names callers use for Info.
    Information = Info,
    Important = Info,
    // Other name callers use for Warning.
    Warn = Warning,
    // Other name callers use for Debug.
    Verbose = Debug
}

/// <summary>
/// Logger whose messages below MinLogLevel are filtered; LogFiles may be null when no files are
/// written.
/// </summary>
public interface ITrace : IDisposable
{
    LogLevel MinLogLevel { get; set; }

    void Debug(string msg, string[]? parameters = null);
    void Debug(string msg, Exception ex, string[]? parameters = null);
    void Info(string msg, string[] ?parameters = null);
    void Info(string msg, Exception ex, string[]? parameters = null);
    void Warn(string msg, string[]? parameters = null);
    void Warn(string msg, Exception ex, string[]? parameters = null);
    void Error(string msg, string[]? parameters = null);
    void Error(string msg, Exception ex, string[]? parameters = null);
    void Log(LogLevel level, string msg, string[]? parameters = null);
    void Log(LogLevel level, string msg, Exception ex, string[]? parameters = null);
    string[]? LogFiles { get; }
}
