using System;

namespace GartaTro.Collector.Common.Interfaces;

/// <summary>
/// Host and collector details reported with collected data.
/// </summary>
public interface IPlatformInfo
{
    string Collector { get; }
    string CollectorPlatform { get; }
    int UtcOffsetMinutes { get; }
    string Host { get; }
    string Domain { get; }
    string OS { get; } 
    DateTime Timestamp { get; }
}
