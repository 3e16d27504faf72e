/*
 * Reports the collector version given at construction and host details: user domain, DNS host
 * name, OS string and times.
 */
using System;
using System.Net;

namespace Collector.Common.Helper
{
    public class PlatformInfo : Interfaces.IPlatformInfo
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
        /// Offset is taken at the current instant, so daylight saving applies; UTC+5:30 gives 330.
        /// </summary>
        public int UtcOffsetMinutes => (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes;
        public DateTime Timestamp => DateTime.UtcNow;
    }
}
