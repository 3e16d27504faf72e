/*
 * Holds the Prism Gateway REST paths as compile-time string constants: two versioned base URIs,
 * plus one relative path per resource query, named Area_Operation. Because they are const, their
 * values are copied into every assembly that uses them, so changing one means rebuilding those
 * callers. Paths with a {uuid} or {name} segment are templates, and nothing here ties a given path
 * to one of the base URIs.
 */
using System.Diagnostics.CodeAnalysis;
#pragma warning disable IDE1006
#pragma warning disable SA1300
namespace GartaTro.Collector.Nutanix.Constants
{
    /// <summary>
    /// Only literal constants live here, so the class is left out of coverage measurement.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class Endpoints
    {
        /// <summary>
        /// The base URIs have no trailing slash and every path below starts with one, so joining
        /// them directly gives a single separator: BaseUriV2 + Cluster_GetCluster yields
        /// /PrismGateway/services/rest/v2.0/cluster.
        /// </summary>
        public const string BaseUriV1 = "/PrismGateway/services/rest/v1";
        public const string BaseUriV2 = "/PrismGateway/services/rest/v2.0";

        public const string Cluster_GetCluster = "/cluster";
        public const string Cluster_GetRackableUnits = "/cluster/rackable_units";
        public const string Cluster_GetStats = "/cluster/stats";
        public const string DataAtRest_GetEncryption = "/data_at_rest_encryption";
        public const string Disks_GetDisks = "/disks";
        public const string HA_GetHAInformation = "/ha";
        public const string Hosts_GetHosts = "/hosts";
        /// <summary>
        /// The {uuid} segment is a placeholder that has to be replaced with a specific host's
        /// identifier before the path can be requested.
        /// </summary>
        public const string Hosts_GetStats = "/hosts/{uuid}/stats";
        public const string Hosts_GetFailoverClusters = "/hosts/failover_cluster";
        public const string Networks_GetNetworks = "/networks";
        public const string Networks_GetAddresses = "/networks/{uuid}/addresses";
        public const string Protection_GetProtectionDomains = "/protection_domains";
        public const string Protection_GetConsistencyGroups = "/protection_domains/consistency_groups";
        public const string Protection_GetDrSnapshots = "/protection_domains/dr_snapshots";
        public const string Protection_GetOobSchedules = "/protection_domains/oob_schedules";
        public const string Protection_GetPendingActions = "/protection_domains/pending_actions";
        public const string Protection_GetReplications = "/protection_domains/replications";
        public const string Protection_GetPendingReplications = "/protection_domains/pending_replications";
        public const string Protection_GetStatus = "/protection_domains/status";
        public const string Protection_GetUnprotectedVms = "/protection_domains/unprotected_vms";
        /// <summary>
        /// Protection domains and remote sites are addressed by {name} rather than {uuid}, so the
        /// value substituted here is a name.
        /// </summary>
        public const string Protection_GetStats = "/protection_domains/{name}/stats";
        public const string RemoteSites_GetRemoteSites = "/remote_sites";
        public const string RemoteSites_GetRemoteSitesDrSnapshots = "/remote_sites/dr_snapshots";
        public const string RemoteSites_GetRemoteSitesNetworks = "/remote_sites/networks";
        public const string RemoteSites_GetRemoteSitesPendingReplications = "/remote_sites/pending_replications";
        public const string RemoteSites_GetRemoteSitesStats = "/remote_sites/{name}/stats";
        public const string Snapshots_GetSnapshots = "/snapshots";
        public const string StorageContainers_GetStorageContainers = "/storage_containers";
        public const string StorageContainers_GetStats = "/storage_containers/{uuid}/stats";
        public const string StorageContainers_GetDatastores = "/storage_containers/datastores";
        public const string StorageContainers_GetVDisks = "/storage_containers/{uuid}/vdisks";
        public const string VirtualDisks_GetVirtualDisks = "/virtual_disks";
        public const string VirtualDisks_GetStats = "/virtual_disks/{uuid}/stats";
        /// <summary>
        /// These V1-prefixed entries hold exactly the same strings as the unprefixed ones; only the
        /// constant name differs.
        /// </summary>
        public const string V1VirtualDisks_GetVirtualDisks = "/virtual_disks";
        public const string V1VirtualDisks_GetStats = "/virtual_disks/{uuid}/stats";
        public const string VirtualMachines_GetVirtualMachines = "/vms";
        public const string VirtualMachines_GetVirtualMachineStats = "/vms/{uuid}/stats";
        public const string VirtualMachines_GetAttachedDisks = "/flr/{uuid}/attached_disks";
        public const string VirtualMachines_GetSnapshots = "/flr/{uuid}/snapshots";
        public const string V1VirtualMachines_GetVirtualMachines = "/vms";
        public const string V1VirtualMachines_GetVirtualMachineStats = "/vms/{uuid}/stats";
        /// <summary>
        /// For attached disks the two variants differ: the unprefixed one uses
        /// /flr/{uuid}/attached_disks, and this one uses /vms/{uuid}/vdisks.
        /// </summary>
        public const string V1VirtualMachines_GetAttachedDisks = "/vms/{uuid}/vdisks";
        public const string VolumeGroups_GetVolumeGroups = "/volume_groups";
        public const string VStores_GetVStores = "/vstores";
    }
}
