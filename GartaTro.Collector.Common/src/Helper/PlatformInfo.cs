using System;
using System.Net;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Common.Helper;

/// <summary>
/// Describes the collecting host; CollectorPlatform is always "windows".
/// </summary>
public class PlatformInfo : IPlatformInfo
{
    public PlatformInfo(string collectorVersion)
    {
        Collector = collectorVersion ?? throw new ArgumentNullException(nameof(collectorVersion));
    }

    public string CollectorPlatform => "windows";
    public string Collector { get; }
    public string Domain => Environment.UserDomainName;
    public string Host => Dns.GetHostName();
    public string OS => Environment.OSVersion.VersionString;
    /// <summary>
    /// Local offset at the time of reading, e.g. 120 at UTC+2, so it can change across daylight
    /// saving.
    /// </summary>
    public int UtcOffsetMinutes => (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes;
    public DateTime Timestamp => DateTime.UtcNow;
}
