/*
 * Holds one disk's read and write byte rates and operation rates together with their timestamp,
 * with no logic of its own.
 */
using System;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance
{
    public class DiskActivityInfo
    {
        public string DiskName { get; set; }
        public ulong ReadBytesPerSecond { get; set; }
        public ulong WriteBytesPerSecond { get; set; }
        public uint ReadsPerSecond { get; set; }
        public uint WritesPerSecond { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }
}
