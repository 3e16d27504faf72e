/*
 * Holds one disk's read and write throughput and operation rates at a single timestamp, as plain
 * settable properties with no logic.
 */
using System;

namespace GartaTro.AssetType.SqlServer.Performance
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
