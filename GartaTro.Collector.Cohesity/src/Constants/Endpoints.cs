namespace GartaTro.Collector.Cohesity.Constants
{
    /// <summary>
    /// Endpoints used for collecting data from Cohesity API
    /// </summary>
    public static class Endpoints
    {
        /// <summary>
        /// Base path starter and path to detect what API cluster supports
        /// </summary>
        public const string BasePath = "/irisservices/api/v1/public";

        /// <summary>
        /// Login
        /// </summary>
        public const string SignIn = "/accessTokens";

        //AuditLogs

        /// <summary>
        /// Audit Logs
        /// </summary>
        public const string AuditLogs_GetCluster = "/auditLogs/cluster";

        //Cluster

        /// <summary>
        /// Gets general information about a cluster
        /// </summary>
        public const string Cluster_GetBasicClusterInfo = "/basicClusterInfo";

        /// <summary>
        /// Gets general metrics about a cluster
        /// </summary>
        public const string Cluster_GetCluster = "/cluster";

        /// <summary>
        /// Gets a list of all healthy nodes
        /// </summary>
        public const string Cluster_GetNodes = "/nodes";

        /// <summary>
        /// Returns information about the license usage for the cluster
        /// </summary>
        public const string Cluster_GetLicenseUsage = "/licenseUsage";

        /// <summary>
        /// List of alerts
        /// </summary>
        public const string Cluster_GetAlerts = "/alerts";

        /// <summary>
        /// List of applications
        /// </summary>
        public const string Cluster_GetApps = "/apps";

        /// <summary>
        /// Gets a cluster application settings information
        /// </summary>
        public const string Cluster_GetAppSettings = "/cluster/appSettings";

        /// <summary>
        /// List of ViewBoxes
        /// </summary>
        public const string Cluster_GetViewBoxes = "/viewBoxes";

        /// <summary>
        /// List Views
        /// </summary>
        public const string Cluster_GetViews = "/views";

        /// <summary>
        /// List of Partitions
        /// </summary>
        public const string Cluster_GetPartitions = "/clusterPartitions";

        //Network

        /// <summary>
        /// List of network hosts
        /// </summary>
        public const string Network_GetNetworkHosts = "/network/hosts";

        /// <summary>
        /// List of network interfaces
        /// </summary>
        public const string Network_GetInterfaces = "/interface";

        /// <summary>
        /// List of VLANs
        /// </summary>
        public const string Network_GetVlans = "/vlans";

        /// <summary>
        /// List external client subnets
        /// </summary>
        public const string Network_GetExternalClientSubnets = "/externalClientSubnets";

        /// <summary>
        /// List of Remote Clusters
        /// </summary>
        public const string Remote_GetRemoteClusters = "/remoteClusters";

        //Restore

        /// <summary>
        /// List of restore tasks
        /// </summary>
        public const string Restore_GetRestoreTasks = "/restore/tasks";

        //Stats

        /// <summary>
        /// Gets storage, data reduction, and i/o statistics for a Cluster
        /// </summary>
        public const string Stats_GetStorage = "/stats/storage";

        /// <summary>
        /// Gets the summary of protection task information on a Cluster 
        /// </summary>
        public const string Stats_GetProtectionSummary = "/stats/protectionSummary";

        /// <summary>
        /// Gets a summary of information about task runs copying data to an external target 
        /// </summary>
        public const string Stats_GetVaults = "/stats/vaults";

        /// <summary>
        /// Gets a historical summary of external bandwidth usage 
        /// remote replication clusters and remote archive clusters 
        /// and/or vaults that are used by a Cluster 
        /// </summary>
        public const string Stats_GetVaultsProviders = "/stats/vaults/providers";

        /// <summary>
        /// Gets a summary of information about task runs for 
        /// task runs copying data to an external target 
        /// </summary>
        public const string Stats_GetVaultsRuns = "/stats/vaults/runs";

        /// <summary>
        /// Filesystem statistics
        /// </summary>
        public const string Stats_GetFiles = "/stats/files";

        /// <summary>
        /// Gets a historical summary of protection task runs. 
        /// View progress of current protection task runs, 
        /// created in Cohesity Data Platform version 6.1 
        /// or later. 
        /// To produce a report of protection task SLA 
        /// violations by specifying the report type 
        /// violationRunStatistics, which is supported 
        /// starting in Cohesity Data Platform version 6.3 
        /// and later. 
        /// </summary>
        public const string Stats_GetProtectionRuns = "/stats/protectionRuns";

        /// <summary>
        /// Gets a detailed summary of the most recent run for 
        /// each protection job. If a returned job is currently 
        /// running, then the most recent protection run is 
        /// reported that is not running.
        /// </summary>
        public const string Stats_GetLastProtectionRuns = "/stats/protectionRuns/lastRun";

        /// <summary>
        /// Gets a historical summary of restore runs. 
        /// </summary>
        public const string Stats_GetRestores = "/stats/restores";

        //Vaults

        /// <summary>
        /// Gets a list of external targets, including targets used for archival and replication.
        /// </summary>
        public const string Vaults_GetVaults = "/vaults";

        /// <summary>
        /// Gets the bandwidth settings for external targets.
        /// </summary>
        public const string Vaults_GetBandwidthSettings = "/vaults/bandwidthSettings";

        //Protection

        /// <summary>
        /// Gets a detailed protection task runs
        /// </summary>
        public const string Protection_GetProtectionRuns = "/protectionRuns";

        /// <summary>
        /// Gets specified Protection Policy, or all Protection Policies if 'id' parameter is not passed. 
        /// A Protection Policy describes a set of protection settings that a Protection Job can use. 
        /// For example, a Protection Policy contains schedule, snapshot retention, and replication settings.
        /// </summary>
        public const string Protection_GetProtectionPolicies = "/protectionPolicies";

        /// <summary>
        /// Protection Jobs
        /// </summary>
        public const string Protection_GetProtectionJobs = "/protectionJobs";

        /// <summary>
        /// Gets all the protectable objects under the specified parent in the hierarchy
        /// </summary>
        public const string Protection_GetProtectionSources = "/protectionSources";

        /// <summary>
        /// Gets a summary count of objects protected by each job and source on the Cluster.
        /// </summary>
        public const string Protection_GetProtectionObjectsSummary = "/protectionObjects/summary";
    }
}
