using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models
{
    /// <summary>
    /// Minimum, Average and Maximum are non-nullable, so a statistic missing from the input
    /// deserializes as 0 and cannot be told apart from a measured 0.
    /// </summary>
    public class FreeStorageSpaceInBytes2
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class NetworkReceiveThroughput3
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class NetworkTransmitThroughput3
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class ReadIops5
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class ReadThroughput3
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class WriteIops5
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    public class WriteThroughput3
    {
        public double Minimum { get; set; }
        public double Average { get; set; }
        public double Maximum { get; set; }
    }

    /// <summary>
    /// Unlike the statistics above, the DbLoad values are nullable, so an absent value stays null;
    /// keep them nullable or missing load reads as zero load.
    /// </summary>
    public class DbLoad2
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class DbLoadCpu2
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class DbLoadNonCpu2
    {
        public double? Minimum { get; set; }
        public double? Average { get; set; }
        public double? Maximum { get; set; }
    }

    public class StandaloneInstanceStatistics
    {
        public CpuUtilization4 CpuUtilization { get; set; }
        public DatabaseConnections3 DatabaseConnections { get; set; }
        public FreeStorageSpaceInBytes2 FreeStorageSpaceInBytes { get; set; }
        public NetworkReceiveThroughput3 NetworkReceiveThroughput { get; set; }
        public NetworkTransmitThroughput3 NetworkTransmitThroughput { get; set; }
        public ReadIops5 ReadIops { get; set; }
        public ReadThroughput3 ReadThroughput { get; set; }
        public WriteIops5 WriteIops { get; set; }
        public WriteThroughput3 WriteThroughput { get; set; }
        public DbLoad2 DbLoad { get; set; }
        public DbLoadCpu2 DbLoadCpu { get; set; }
        public DbLoadNonCpu2 DbLoadNonCpu { get; set; }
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
        /// Whole gigabytes only; fractional sizes cannot be held here.
        /// </summary>
        public int AllocatedStorageInGb { get; set; }
        public int MaxAllocatedStorageInGb { get; set; }
        public bool StorageEncrypted { get; set; }
        public int BackupRetentionPeriodInDays { get; set; }
        /// <summary>
        /// Null if the input carries no statistics for this instance.
        /// </summary>
        public StandaloneInstanceStatistics Statistics { get; set; }
    }

    /// <summary>
    /// These lists have no initializer, so any list left out of the input stays null; check before
    /// enumerating.
    /// </summary>
    public class Rds
    {
        public List<DatabaseSnapshot> Snapshots { get; set; }
        public List<Cluster> Clusters { get; set; }
        public List<StandaloneInstance> StandaloneInstances { get; set; }
    }
}
