/*
 * Holds relative REST paths grouped by resource, along with the two base URIs they can follow. A
 * full path joins a base URI and a resource path; for example, BaseUriV2 plus Cluster_GetStats
 * gives /PrismGateway/services/rest/v2.0/cluster/stats. Paths containing {uuid} or {name} are
 * templates, and the placeholder must be replaced with the resource's identifier or name before a
 * request is sent.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Constants
{
    [ExcludeFromCodeCoverage]
    public static class Endpoints
    {
        // BaseURIs
        public const string BaseUriV1 = "/PrismGateway/services/rest/v1";
        /// <summary>
        /// The resource paths carry no version segment, so the chosen base URI decides whether the
        /// v1 or the v2.0 service gets the request.
        /// </summary>
        public const string BaseUriV2 = "/PrismGateway/services/rest/v2.0";

        // Clusters
        public const string Cluster_GetCluster = @"/cluster";
        public const string Cluster_GetRackableUnits = @"/cluster/rackable_units";
        public const string Cluster_GetStats = @"/cluster/stats";

        // Data at rest encryption
        public const string DataAtRest_GetEncryption = @"/data_at_rest_encryption";

        // Disks
        public const string Disks_GetDisks = @"/disks";

        // HA
        public const string HA_GetHAInformation = @"/ha";

        // Hosts
        public const string Hosts_GetHosts = @"/hosts";
        /// <summary>
        /// The {uuid} placeholder must be replaced with a host identifier; for host id h1 the path
        /// becomes /hosts/h1/stats.
        /// </summary>
        public const string Hosts_GetStats = @"/hosts/{uuid}/stats";

        // Failover Clusters
        public const string Hosts_GetFailoverClusters = @"/hosts/failover_cluster";

        // Networks
        public const string Networks_GetNetworks = @"/networks";
        /// <summary>
        /// Templated per network; the placeholder takes the network's uuid.
        /// </summary>
        public const string Networks_GetAddresses = @"/networks/{uuid}/addresses";

        // Protection Domains (SNAP, local and remote replication, local and remote snapshot)
        public const string Protection_GetProtectionDomains = @"/protection_domains";
        public const string Protection_GetConsistencyGroups = @"/protection_domains/consistency_groups";
        public const string Protection_GetDrSnapshots = @"/protection_domains/dr_snapshots";
        public const string Protection_GetOobSchedules = @"/protection_domains/oob_schedules";
        public const string Protection_GetPendingActions = @"/protection_domains/pending_actions";
        public const string Protection_GetReplications = @"/protection_domains/replications";
        public const string Protection_GetPendingReplications = @"/protection_domains/pending_replications";
        public const string Protection_GetStatus = @"/protection_domains/status";
        public const string Protection_GetUnprotectedVms = @"/protection_domains/unprotected_vms";
        /// <summary>
        /// Uses {name} rather than {uuid}, so protection domain stats are addressed by the domain's
        /// name.
        /// </summary>
        public const string Protection_GetStats = @"/protection_domains/{name}/stats";

        // Remote Sites (Cloud Connect)
        public const string RemoteSites_GetRemoteSites = @"/remote_sites";
        public const string RemoteSites_GetRemoteSitesDrSnapshots = @"/remote_sites/dr_snapshots";
        public const string RemoteSites_GetRemoteSitesNetworks = @"/remote_sites/networks";
        public const string RemoteSites_GetRemoteSitesPendingReplications = @"/remote_sites/pending_replications";
        /// <summary>
        /// Remote site stats are likewise addressed by the site's name.
        /// </summary>
        public const string RemoteSites_GetRemoteSitesStats = @"/remote_sites/{name}/stats";

        // Snapshots
        public const string Snapshots_GetSnapshots = @"/snapshots";

        // Storage Containers
        public const string StorageContainers_GetStorageContainers = @"/storage_containers";
        public const string StorageContainers_GetStats = @"/storage_containers/{uuid}/stats";

        // Storage Containers
        public const string StorageContainers_GetDatastores = @"/storage_containers/datastores";
        /// <summary>
        /// Lists the virtual disks of one storage container, identified by the uuid placeholder.
        /// </summary>
        public const string StorageContainers_GetVDisks = @"/storage_containers/{uuid}/vdisks";

        // Virtual Disks
        public const string VirtualDisks_GetVirtualDisks = @"/virtual_disks";
        public const string VirtualDisks_GetStats = @"/virtual_disks/{uuid}/stats";

        // Virtual Disks - v1
        public const string V1VirtualDisks_GetVirtualDisks = @"/virtual_disks";
        /// <summary>
        /// Same string as VirtualDisks_GetStats; joining it to BaseUriV1 instead of BaseUriV2 is
        /// what targets the v1 service.
        /// </summary>
        public const string V1VirtualDisks_GetStats = @"/virtual_disks/{uuid}/stats";

        // Virtual Machines
        public const string VirtualMachines_GetVirtualMachines = @"/vms";
        public const string VirtualMachines_GetVirtualMachineStats = @"/vms/{uuid}/stats";
        /// <summary>
        /// This path and the next sit under /flr instead of /vms but still need {uuid} replaced.
        /// </summary>
        public const string VirtualMachines_GetAttachedDisks = @"/flr/{uuid}/attached_disks";
        public const string VirtualMachines_GetSnapshots = @"/flr/{uuid}/snapshots";

        // Virtual Machines - v1
        public const string V1VirtualMachines_GetVirtualMachines = @"/vms";
        public const string V1VirtualMachines_GetVirtualMachineStats = @"/vms/{uuid}/stats";
        /// <summary>
        /// Unlike the attached-disks path above, this v1 form lists disks under /vms/{uuid}/vdisks.
        /// </summary>
        public const string V1VirtualMachines_GetAttachedDisks = @"/vms/{uuid}/vdisks";

        // Volume Groups
        public const string VolumeGroups_GetVolumeGroups = @"/volume_groups";

        // VStores
        public const string VStores_GetVStores = @"/vstores";
    }
}
