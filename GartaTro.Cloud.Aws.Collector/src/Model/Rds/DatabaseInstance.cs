/*
 * Describes one RDS database instance with its placement, class, engine, storage, encryption and
 * backup retention. It also holds a block of CPU, connection, storage, network, I/O and
 * database-load statistics.
 */
using Newtonsoft.Json;
namespace GartaTro.Cloud.Aws.Collector.Model.Rds
{
    public class DatabaseInstance
    {
        public string Region
        {
            get; set;
        }

        public string AvailabilityZone
        {
            get; set;
        }

        public string Arn
        {
            get; set;
        }

        public string InstanceIdentifier
        {
            get; set;
        }

        public string InstanceClass
        {
            get; set;
        }

        public string Engine
        {
            get; set;
        }

        public int AllocatedStorageInGb
        {
            get; set;
        }

        /// <summary>
        /// The maximum allocated storage is kept beside the current allocation, so both values can
        /// be compared from one record.
        /// </summary>
        public int MaxAllocatedStorageInGb
        {
            get; set;
        }

        public bool StorageEncrypted
        {
            get; set;
        }

        public int BackupRetentionPeriodInDays
        {
            get; set;
        }

        /// <summary>
        /// This flag starts as false and is kept out of Json.NET output by JsonIgnore, so it can be
        /// read in code but is not serialized.
        /// </summary>
        [JsonIgnore]
        public bool ClusterMember
        {
            get; set;
        } = false;

        /// <summary>
        /// This is created with the instance and has no setter. Each metric on it stays null until
        /// it is assigned.
        /// </summary>
        public DatabaseInstanceStats Statistics
        {
            get;
        } = new DatabaseInstanceStats();
    }

    /// <summary>
    /// Every metric here is a nullable double, including counts such as connections and IOPS.
    /// </summary>
    public class DatabaseInstanceStats
    {
        public MetricStats<double?> CpuUtilization
        {
            get; set;
        }

        public MetricStats<double?> DatabaseConnections
        {
            get; set;
        }

        /// <summary>
        /// Free storage is reported in bytes, while the allocated storage fields above are in
        /// gigabytes.
        /// </summary>
        public MetricStats<double?> FreeStorageSpaceInBytes
        {
            get; set;
        }

        public MetricStats<double?> NetworkReceiveThroughput
        {
            get; set;
        }

        public MetricStats<double?> NetworkTransmitThroughput
        {
            get; set;
        }

        public MetricStats<double?> ReadIops
        {
            get; set;
        }

        public MetricStats<double?> ReadThroughput
        {
            get; set;
        }

        public MetricStats<double?> WriteIops
        {
            get; set;
        }

        public MetricStats<double?> WriteThroughput
        {
            get; set;
        }

        public MetricStats<double?> DbLoad
        {
            get; set;
        }

        public MetricStats<double?> DbLoadCpu
        {
            get; set;
        }

        public MetricStats<double?> DbLoadNonCpu
        {
            get; set;
        }
    }
}
