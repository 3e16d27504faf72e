/*
 * Holds relative paths for the Nutanix v4.1 REST API: four namespace prefixes (cluster management,
 * VM management, volumes, data protection) and the resource paths under them. The "config" paths
 * list resources and the "stats" paths fetch their metrics. Paths with {0}, {1} or {2} are
 * composite format strings whose slots are named by their trailing comments.
 */
namespace GartaTro.Collector.Nutanix.Constants
{
    public static class EndpointsV4
    {
        /// <summary>
        /// Both prefixes and resource paths begin with "/", so plain concatenation gives
        /// "/api/clustermgmt/v4.1/config/clusters" from this and Cluster_GetClusterListV4_1.
        /// </summary>
        public const string BaseUriv4_1ClusterNameSpace = "/api/clustermgmt/v4.1";
        public const string BaseUriv4_1VmmNameSpace = "/api/vmm/v4.1";
        public const string BaseUriv4_1VolumesNameSpace = "/api/volumes/v4.1";
        public const string BaseUriv4_1DataProtectionNameSpace = "/api/dataprotection/v4.1";
        public const string Cluster_GetClusterListV4_1 = "/config/clusters";
        public const string Cluster_GetClusterStatsV4_1 = "/stats/clusters";
        public const string Cluster_GetRackableUnitsV4_1 = "/config/clusters/{0}/rackable-units"; // clusterId

        public const string Hosts_GetHostsV4_1 = "/config/hosts";
        /// <summary>
        /// With string.Format, clusterId must come first and hostId second.
        /// </summary>
        public const string Hosts_GetHostsStatsV4_1 = "/stats/clusters/{0}/hosts/{1}"; // clusterId, hostId

        /// <summary>
        /// The VM paths begin with a {0} slot for a namespace instead of being appended to a
        /// prefix.
        /// </summary>
        public const string Vms_GetVmsV4_1 = "/{0}/config/vms"; // clusterNameSpace
        public const string Vms_GetVmsStatsV4_1 = "/{0}/stats/vms/{1}"; // clusterNameSpace, vmId

        public const string VmDisks_GetDisksV4_1 = "/{0}/config/vms/{1}/disks"; // clusterNameSpace, vmId
        /// <summary>
        /// string.Format throws FormatException if fewer than three arguments are given.
        /// </summary>
        public const string VmDisks_GetDisksStatsV4_1 = "/{0}/stats/vms/{1}/disks/{2}"; // clusterNameSpace, vmId, diskId

        public const string StorageContainers_GetStorageContainersListV4_1 = "/config/storage-containers";
        public const string StorageContainers_GetStorageContainersStatsV4_1 = "/stats/storage-containers";

        public const string Disks_GetDisksListV4_1 = "/config/disks";
        public const string Disks_GetDisksStatsV4_1 = "/stats/disks";

        public const string VolumeGroups_GetVolumeGroupsListV4_1 = "/config/volume-groups";
        public const string VolumeGroups_GetVolumeGroupsStatsV4_1 = "/stats/volume-groups";
        public const string VolumeGroups_GetVolumeGroupDisksV4_1 = "/config/volume-groups/{0}/disks"; // volume group Id
        public const string VolumeGroups_GetDiskStatsV4_1 = "/stats/volume-groups/{0}/disks/{1}"; // volume group Id, volume group disk Id

        public const string RecoveryPoints_GetRecoveryPointsListV4_1 = "/config/recovery-points";
    }
}
