/*
 * Models RDS standalone instances and their collected statistics, plus the Rds holder that groups
 * snapshots, clusters and standalone instances. Each metric gets its own small class holding a
 * minimum, an average and a maximum, and StandaloneInstanceStatistics bundles one of each under a
 * StandaloneInstance. The three DB load metrics use nullable doubles, so a missing value stays
 * null. The other metrics shown use plain doubles, which read 0 when unset.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models
{
    /// <summary>
    /// Minimum, Average and Maximum are independent fields; nothing here checks that the minimum
    /// does not exceed the average or the maximum.
    /// </summary>
    public class StandaloneInstanceFreeStorageSpaceInBytes
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class StandaloneInstanceNetworkReceiveThroughput
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class StandaloneInstanceNetworkTransmitThroughput
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class StandaloneInstanceReadIops
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class StandaloneInstanceReadThroughput
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class StandaloneInstanceWriteIops
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class StandaloneInstanceWriteThroughput
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    /// <summary>
    /// Nullable, unlike the plain-double metric classes above. An absent load figure is null rather
    /// than 0, so code that aggregates these values can tell missing data from a true zero.
    /// </summary>
    public class StandaloneInstanceDbLoad
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class StandaloneInstanceDbLoadCpu
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class StandaloneInstanceDbLoadNonCpu
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    /// <summary>
    /// Every property is a reference with no initializer, so any metric left unset is null and must
    /// be checked before its fields are read.
    /// </summary>
    public class StandaloneInstanceStatistics
    {
        public StandaloneInstanceCpuUtilization CpuUtilization { get; set; }
        public StandaloneInstanceDatabaseConnections DatabaseConnections { get; set; }
        public StandaloneInstanceFreeStorageSpaceInBytes FreeStorageSpaceInBytes { get; set; }
        public StandaloneInstanceNetworkReceiveThroughput NetworkReceiveThroughput { get; set; }
        public StandaloneInstanceNetworkTransmitThroughput NetworkTransmitThroughput { get; set; }
        public StandaloneInstanceReadIops ReadIops { get; set; }
        public StandaloneInstanceReadThroughput ReadThroughput { get; set; }
        public StandaloneInstanceWriteIops WriteIops { get; set; }
        public StandaloneInstanceWriteThroughput WriteThroughput { get; set; }
        public StandaloneInstanceDbLoad DbLoad { get; set; }
        public StandaloneInstanceDbLoadCpu DbLoadCpu { get; set; }
        public StandaloneInstanceDbLoadNonCpu DbLoadNonCpu { get; set; }
    }

    public class StandaloneInstance
    {
        public string Region { get; set; }
        public string AvailabilityZone { get; set; }
        public string Arn { get; set; }
        public string InstanceIdentifier { get; set; }
        public string InstanceClass { get; set; }
        public string Engine { get; set; }
        /// <summary>
        /// The storage sizes and the backup retention days are ints that read 0 when unset.
        /// </summary>
        public int AllocatedStorageInGb { get; set; }
        public int MaxAllocatedStorageInGb { get; set; }
        public bool StorageEncrypted { get; set; }
        public int BackupRetentionPeriodInDays { get; set; }
        /// <summary>
        /// Stays null until assigned, so the instance fields above can be filled without any
        /// statistics.
        /// </summary>
        public StandaloneInstanceStatistics Statistics { get; set; }
    }

    /// <summary>
    /// Unlike the Ecs holder, none of these three lists has an initializer, so each stays null
    /// until assigned.
    /// </summary>
    public class Rds
    {
        public List<DatabaseSnapshot> Snapshots { get; set; }
        public List<Cluster> Clusters { get; set; }
        public List<StandaloneInstance> StandaloneInstances { get; set; }
    }
}
