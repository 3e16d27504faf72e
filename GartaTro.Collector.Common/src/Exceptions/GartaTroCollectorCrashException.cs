using System;

namespace GartaTro.Collector.Common.Exceptions;

/// <summary>
/// Signals a failure the collector treats as fatal.
/// </summary>
public class GartaTroCollectorCrashException : Exception
{
    public GartaTroCollectorCrashException(string message) : base(message) {}
    public GartaTroCollectorCrashException(string message, Exception e) : base(message, e) {}
}
