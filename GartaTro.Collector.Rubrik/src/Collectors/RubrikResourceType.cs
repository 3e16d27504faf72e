/*
 * Defines the fixed set of resource-type values the collectors report, each built once with a key
 * and a display description. The constructor is private, so these nineteen static properties are
 * the only instances this class produces. Each collector's ResourceType override returns one of
 * them, so code comparing resource types can rely on these shared instances. Adding a collector
 * for a new kind of resource means adding a property here.
 */
using GartaTro.Collector.Rubrik.Utilities;

namespace GartaTro.Collector.Rubrik.Collectors
{
    public class RubrikResourceType : ResourceType
    {
        /// <summary>
        /// Private, so new values can be added only inside this class; the key and description go
        /// to the ResourceType base unchanged.
        /// </summary>
        private RubrikResourceType(string key, string description) : base(key, description)
        {
        }
        
        /// <summary>
        /// Get-only static properties with initializers are created once, when the type is
        /// initialized, and then always return the same instance.
        /// </summary>
        public static ResourceType Cluster { get; } = new RubrikResourceType("Cluster", "Cluster");
        public static ResourceType ComputeCluster { get; } = new RubrikResourceType("ComputeCluster", "Compute Cluster");
        public static ResourceType Events { get; } = new RubrikResourceType("Events", "Events");
        public static ResourceType FailoverCluster { get; } = new RubrikResourceType("FailoverCluster", "Failover Clusters");
        public static ResourceType FileSets { get; } = new RubrikResourceType("FileSets", "File Sets");
        public static ResourceType Hosts { get; } = new RubrikResourceType("Hosts", "Hosts");
        public static ResourceType JobMonitoring { get; } = new RubrikResourceType("JobMonitoring", "Job Monitoring");
        public static ResourceType MSSQL { get; } = new RubrikResourceType("MSSQL", "MSSQL");
        public static ResourceType SapHana { get; } = new RubrikResourceType("SapHana", "SAP HANA");
        public static ResourceType SlaDomains { get; } = new RubrikResourceType("SlaDomains", "SLA Domains");
        public static ResourceType VCenter { get; } = new RubrikResourceType("VCenter", "VCenter");
        public static ResourceType VirtualMachines { get; } = new RubrikResourceType("VirtualMachines", "Virtual Machines");
        /// <summary>
        /// EvtetoHostCollector reaches this one through a static using rather than the
        /// class-qualified form.
        /// </summary>
        public static ResourceType EvteToHosts { get; } = new RubrikResourceType("EvteToHosts", "EvteTo Hosts");
        public static ResourceType VolumeGroups { get; } = new RubrikResourceType("VolumeGroups", "Volume Groups");
        public static ResourceType WindowsCluster { get; } = new RubrikResourceType("WindowsCluster", "Windows Clusters");
        public static ResourceType HDFS { get; } = new RubrikResourceType("HDFS", "HDFS");
        /// <summary>
        /// The description here repeats the key with no spacing, unlike most entries above.
        /// </summary>
        public static ResourceType UnmanagedObjects { get; } = new RubrikResourceType("UnmanagedObjects", "UnmanagedObjects");
        public static ResourceType ConfigHistory { get; } = new RubrikResourceType("ConfigHistory", "ConfigHistory");
        public static ResourceType Reports { get; } = new RubrikResourceType("Reports", "Reports");
    }
}
