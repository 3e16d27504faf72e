/*
 * Relative REST paths for the cluster API, grouped by resource area, plus two version prefixes.
 * Paths holding the literal token {id} are templates: the braces are plain text, so a usable path
 * needs that token replaced, while the other paths are complete as written. Being const fields,
 * each value is copied by the compiler into every assembly that reads it, so callers must be
 * rebuilt to pick up an edited path. ExcludeFromCodeCoverage keeps this data-only class out of
 * coverage results.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Constants
{
    [ExcludeFromCodeCoverage]
    public static class Endpoints
    {
        /// <summary>
        /// The prefixes have no trailing slash and every path below starts with one, so plain
        /// concatenation gives a single separator: /api/v2 plus /session gives /api/v2/session.
        /// </summary>
        public const string BasePathV1 = "/api/v1";
        public const string BasePathV2 = "/api/v2";
        /// <summary>
        /// SignIn and SignOut share the /session root; SignOut adds the literal segment me, which
        /// is not a placeholder and needs no substitution.
        /// </summary>
        public const string SignIn = "/session";
        public const string SignOut = "/session/me";

        /// <summary>
        /// The first two use the literal segment me, while the encryption and FIPS paths put {id}
        /// right after /cluster, so only those two need a value filled in.
        /// </summary>
        public const string Cluster_GetClusterInformation = "/cluster/me";
        public const string Cluster_GetClusterNodeIds = "/cluster/me/node_id";
        public const string Cluster_GetClusterEncryption = "/cluster/{id}/security/encryption";
        public const string Cluster_GetClusterFIPS = "/cluster/{id}/security/fips";

        public const string ConfigHistory_GetListUpdates = "/config/history/list_updates";
        public const string Events_GetLatestEvents = "/event/latest";

        public const string FailoverClusters_GetFailoverClusters = "/failover_cluster";

        /// <summary>
        /// {id} sits at different depths: third segment in /fileset/{id} and its missed_snapshot
        /// path, but fourth in /fileset/snapshot/{id}, so the value filled in belongs to whichever
        /// segment precedes the token.
        /// </summary>
        public const string FileSets_GetFileSets = "/fileset";
        public const string FileSets_GetFileSet = "/fileset/{id}";
        public const string FileSets_GetMissedFileSetSnapshots = "/fileset/{id}/missed_snapshot";
        public const string FileSets_GetFileSetSnapshots = "/fileset/snapshot/{id}";

        public const string Hosts_GetHostSummaryData = "/host";
        public const string Hosts_GetHostData = "/host/{id}";
        public const string Hosts_GetVolumeHostSummaryData = "/host/{id}/volume";
        public const string Hosts_GetHostHierarchyData = "/host/hierarchy/root/children";

        public const string JobMonitoring_GetJobMonitoring = "/job_monitoring";
        public const string JobMonitoring_GetJobMonitoringSummaryByType = "/job_monitoring/summary_by_job_type";
        public const string JobMonitoring_GetJobMonitoringSummaryByState = "/job_monitoring/summary_by_job_state";

        public const string SapHana_GetSystems = "/sap_hana/system";
        public const string SapHana_GetDatabases = "/sap_hana/db";
        public const string SapHana_GetDatabase = "/sap_hana/db/{id}";
        public const string SapHana_GetSnapshots = "/sap_hana/db/{id}/snapshot";
        public const string SapHana_GetMissedSnapshots = "/sap_hana/db/{id}/missed_snapshot";

        public const string SlaDomains_GetSlaDomains = "/sla_domain";

        //EvteTo
        public const string EvteTo_GetVCenterSummaryData = "/evteto/vcenter";
        /// <summary>
        /// Templates here also vary in depth, e.g. third segment in /evteto/vm/{id} but fourth in
        /// /evteto/vm/snapshot/{id}; constants without the token, such as the hot-add VM and
        /// snapshot mount paths, are used unchanged.
        /// </summary>
        public const string EvteTo_GetVCenterNetworkInfoData = "/evteto/vcenter/{id}/networks";
        public const string EvteTo_GetVCenterHotAddVmInfoData = "/evteto/vcenter/hotadd/vm";
        public const string EvteTo_GetVCenterHotAddNetworkData = "/evteto/vcenter/{id}/hotadd/network";
        public const string EvteTo_GetVirtualMachines = "/evteto/vm";
        public const string EvteTo_GetVirtualMachine = "/evteto/vm/{id}";
        public const string EvteTo_GetSnapshots = "/evteto/vm/{id}/snapshot";
        public const string EvteTo_GetSnapshot = "/evteto/vm/snapshot/{id}";
        public const string EvteTo_GetMissedSnapshots = "/evteto/vm/{id}/missed_snapshot";
        public const string EvteTo_GetSnapshotMounts = "/evteto/vm/snapshot/mount";
        public const string EvteTo_GetHosts = "/evteto/host";
        public const string EvteTo_GetComputeCluster = "/evteto/compute_cluster";
        public const string EvteTo_GetHierarchy = "/evteto/hierarchy/export";
        public const string EvteTo_GetVirtualDisk = "/evteto/vm/virtual_disk/{id}";

        public const string VolumeGroups_GetVolumeGroups = "/volume_group";
        public const string VolumeGroups_GetVolumeGroup = "/volume_group/{id}";
        public const string VolumeGroups_GetSnapshots = "/volume_group/{id}/snapshot";
        /// <summary>
        /// Fixed path with no token, unlike the per-group snapshot template just above.
        /// </summary>
        public const string VolumeGroups_GetSnapshotMounts = "/volume_group/snapshot/mount";


        public const string WindowsCluster_GetWindowsClusters = "/windows_cluster";

        // MS SQL
        public const string MSSQL_GetSQLDatabases = "/mssql/db";
        public const string MSSQL_GetSQLDatabasesDetail = "/mssql/db/{id}";
        public const string MSSQL_GetSQLDatabasesSnapshots = "/mssql/db/{id}/snapshot";
        public const string MSSQL_GetSQLDatabasesMissedSnapshots = "/mssql/db/{id}/missed_snapshot";
        public const string MSSQL_GetSQLDatabasesInstances = "/mssql/instance";

        /// <summary>
        /// None of these holds {id}; count, defaults, mount and log_shipping are literal segments
        /// in the position MSSQL_GetSQLDatabasesDetail fills with a value, and the hierarchy path
        /// is fixed too.
        /// </summary>
        public const string MSSQL_GetSQLDatabasesCount = "/mssql/db/count";
        public const string MSSQL_GetSQLDatabasesAvailabilityGroups = "/mssql/availability_group";
        public const string MSSQL_GetSQLDatabasesDefaultProperties = "/mssql/db/defaults";
        public const string MSSQL_GetSQLDatabasesLiveMounts = "/mssql/db/mount";
        public const string MSSQL_GetSQLDatabasesLiveMountsDetail = "/mssql/db/mount/{id}";
        public const string MSSQL_GetSQLDatabasesLogShipping = "/mssql/db/log_shipping";
        public const string MSSQL_GetSQLHierarchyDetails = "/mssql/hierarchy/root/descendants";

        // HDFS
        public const string HDFS_GetHDFSDirectoryInformation = "/hdfs";
        public const string HDFS_GetHDFSDirectoryInformationDetail = "/hdfs/{id}";
        public const string HDFS_GetHDFSMissedSnapshots = "/hdfs/{id}/missed_snapshot";
        public const string HDFS_GetHDFSSnapshotDetail = "/hdfs/snapshot/{id}";

        // Unmanaged Objects
        public const string UO_GetUnmanagedObjects = "/unmanaged_object";
        /// <summary>
        /// The snapshot list puts {id} after /unmanaged_object, whereas the reader path is fixed.
        /// </summary>
        public const string UO_GetUnmanagedObjectsSnapshots = "/unmanaged_object/{id}/snapshot";
        public const string UO_GetUnmanagedObjectsReaders = "/unmanaged_object/reader_object";

        // Reports
        public const string Reports_ComplianceSummary = "/report/compliance_summary";
        /// <summary>
        /// Both report paths are fixed; this one differs only by its _sla suffix.
        /// </summary>
        public const string Reports_ComplianceSummarySla = "/report/compliance_summary_sla";

        // Snapshots
        public const string Snapshots_GetStorageStats = "/snapshot/{id}/storage/stats";
    }
}
