/*
 * Describes one EBS volume with its snapshots and a block of per-volume metric statistics.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    public class EbsVolume
    {
        public string Region { get; set; }

        public string AvailabilityZone { get; set; }

        public string VolumeId
        {
            get; set;
        }

        /// <summary>
        /// JsonIgnore keeps this flag out of Json.NET output, unlike IsBoot and Encrypted below.
        /// </summary>
        [JsonIgnore]
        public bool IsAttached { get; set; }

        public bool IsBoot { get; set; }

        public bool Encrypted { get; set; }

        public int PeakSupportedIops { get; set; }

        /// <summary>
        /// The list is created with the volume and has no setter, so snapshots are added to it in
        /// place and it is never null.
        /// </summary>
        public List<EbsSnapshot> Snapshots
        {
            get;
        } = new List<EbsSnapshot>();

        public int SizeInGb { get; set; }

        public string CreatedFromSnapshotId { get; set; }

        public string VolumeType { get; set; }

        /// <summary>
        /// This is created with the volume and has no setter, so its metric properties are assigned
        /// on the existing object. Each of them stays null until it is set.
        /// </summary>
        public EbsVolumeStats Statistics
        {
            get;
        } = new EbsVolumeStats();
    }

    /// <summary>
    /// Idle time is held as a nullable double, and every other metric here is held as a nullable
    /// long.
    /// </summary>
    public class EbsVolumeStats
    {
        public MetricStats<long?> VolumeReadBytesPerSec
        {
            get; set;
        }

        public MetricStats<long?> VolumeWriteBytesPerSec
        {
            get; set;
        }

        public MetricStats<double?> VolumeIdleTime
        {
            get; set;
        }

        public MetricStats<long?> ReadLatencyMicrosec
        {
            get; set;
        }

        public MetricStats<long?> ReadIops
        {
            get; set;
        }

        public MetricStats<long?> WriteLatencyMicrosec
        {
            get; set;
        }

        public MetricStats<long?> WriteIops
        {
            get; set;
        }
    }
}
