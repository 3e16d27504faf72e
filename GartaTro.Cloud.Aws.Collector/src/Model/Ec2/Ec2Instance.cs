/*
 * Describes one EC2 instance: its placement, its type and CPU layout, its attached volumes, its
 * per-disk usage, its network interfaces and its metric statistics.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    public class Ec2Instance
    {
        public string Region
        {
            get; set;
        }

        public string InstanceId
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public string State
        {
            get; set;
        }

        /// <summary>
        /// This holds a full Ec2InstanceType object rather than a name string, so its memory and
        /// default CPU values travel with the instance.
        /// </summary>
        public Ec2InstanceType InstanceType
        {
            get; set;
        }

        public string Architecture
        {
            get; set;
        }

        /// <summary>
        /// This and ThreadsPerCpuCore are kept apart from InstanceType's default values, so the two
        /// sets can differ.
        /// </summary>
        public int CpuCores
        {
            get; set;
        }

        public int ThreadsPerCpuCore
        {
            get; set;
        }

        public string CapacityReservationId
        {
            get; set;
        }

        public string ImageId
        {
            get; set;
        }

        public bool EnhancedMonitoringEnabled
        {
            get; set;
        }

        public string AvailabilityZone
        {
            get; set;
        }

        public string Tenancy
        {
            get; set;
        }

        /// <summary>
        /// SubnetId and VpcId here are per instance, and each network interface carries its own
        /// pair as well.
        /// </summary>
        public string SubnetId
        {
            get; set;
        }

        public string VpcId
        {
            get; set;
        }

        /// <summary>
        /// This and the two lists below are created with the instance and have no setter, so they
        /// are never null and are filled in place.
        /// </summary>
        public List<EbsVolume> Volumes
        {
            get;
        } = new List<EbsVolume>();

        /// <summary>
        /// Each entry works out its own SizeInBytes from its total bytes, or from its free
        /// megabytes and percent used.
        /// </summary>
        public List<DiskUsedMetric> DiskUsed
        {
            get;
        } = new List<DiskUsedMetric>();

        public List<Ec2NetworkInterface> NetworkInterfaces
        {
            get;
        } = new List<Ec2NetworkInterface>();

        /// <summary>
        /// This is created with the instance and has no setter. Its metric properties remain null
        /// until they are assigned.
        /// </summary>
        public Ec2InstanceStats Statistics
        {
            get;
        } = new Ec2InstanceStats();
    }

    /// <summary>
    /// CPU and memory are percentages held as nullable doubles, while the disk IOPS and byte-rate
    /// metrics are nullable longs.
    /// </summary>
    public class Ec2InstanceStats
    {
        public MetricStats<double?> CpuUtilization
        {
            get; set;
        }

        public MetricStats<long?> DiskReadIops
        {
            get; set;
        }

        public MetricStats<long?> DiskWriteIops
        {
            get; set;
        }

        public MetricStats<long?> DiskReadBytesPerSec
        {
            get; set;
        }

        public MetricStats<long?> DiskWriteBytesPerSec
        {
            get; set;
        }

        public MetricStats<double?> MemoryUsedPercent
        {
            get; set;
        }
    }
}
