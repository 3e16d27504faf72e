using Newtonsoft.Json;
using System;
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    /// <summary>
    /// Disk utilization metric
    /// </summary>
    public class DiskUsedMetric
    {
        /// <summary>
        /// These inputs are excluded from JSON; only the derived size is written.
        /// </summary>
        [JsonIgnore]
        public double? DiskTotalBytes { get; set; }

        [JsonIgnore]
        public double? FreeMegabytes { get; set; }

        public string Label { get; set; }

        public double PercentUsed { get; set; }

        /// <summary>
        /// DiskTotalBytes is used first; if it is null, the size is worked out from the free space
        /// and the percentage used. If both are null, or only the free space is known and the disk
        /// is fully used, the result is null.
        /// </summary>
        public long? SizeInBytes
        {
            get
            {
                // Calculate Size
                double? totalSize = null;

                if (DiskTotalBytes != null)
                {
                    totalSize = DiskTotalBytes;
                }
                else if (FreeMegabytes != null && PercentUsed < 100)
                {
                    // Convert Free space to bytes
                    var freeBytes = FreeMegabytes * 1024 * 1024;

                    // Calculate total size based on percentage
                    var freePercentage = 100 - PercentUsed;
                    // For example, 512 MB free at 75 percent used gives 536,870,912 / 0.25 =
                    // 2,147,483,648 bytes. At 100 percent used this branch is skipped, as the divisor would be zero.
                    totalSize = freeBytes / (freePercentage / 100);
                }

                // Rounds half away from zero before converting to long.
                return totalSize != null ? (long?)Math.Round((double)totalSize, MidpointRounding.AwayFromZero) : null;
            }
        }
    }
}
