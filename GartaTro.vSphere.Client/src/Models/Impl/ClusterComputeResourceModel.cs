/*
 * Lists cluster compute resources with their host, datastore and parent folder ids. For clusters
 * with hyper-converged storage enabled, it also adds total and free capacity and the managed disks
 * per host. GetList fetches five properties per cluster and maps each entity. For storage-enabled
 * clusters it then queries space usage and managed disks through a health port that is created
 * once per call and shared by all clusters. If either query fails, the error is logged and that
 * cluster's IsVSan is set to false, while the other clusters are still processed.
 */
using GartaTro.vSphere.Client.BusinessObjects.Impl;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Client.Facades;
using GartaTro.vSphere.Client.Infrastructure;
using GartaTro.vSphere.Client.Translators.Impl;
using GartaTro.vSphere.Proxy;
using GartaTro.vSphere.vSan.Proxy;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;
using ScsiLun = GartaTro.vSphere.Client.DomainObjects.ScsiLun;

namespace GartaTro.vSphere.Client.Models.Impl
{
    public class ClusterComputeResourceModel : IClusterComputeResourceModel
    {
        private readonly IManagedEntityModel _managedEntityModel;
        private readonly IVsanhealthPortTypeFactory _vSanHealthPortTypeFactory;
        private readonly IVsanSpaceReportSystemFacade _vSanReportSystemFacade;
        private readonly IVimClusterVsanVcDiskManagementSystemFacade _vimClusterVsanVcDiskManagementSystemFacade;
        private readonly ScsiLunTranslator _scsiLunTranslator;
        private readonly ILogger<ClusterComputeResourceModel> _logger;

        public ClusterComputeResourceModel(IManagedEntityModel managedEntityModel, IVsanhealthPortTypeFactory vSanHealthPortTypeFactory, IVsanSpaceReportSystemFacade vSanReportSystemFacade, IVimClusterVsanVcDiskManagementSystemFacade vimClusterVsanVcDiskManagementSystemFacade, ILogger<ClusterComputeResourceModel> logger)
        {
            _managedEntityModel = managedEntityModel;
            _vSanHealthPortTypeFactory = vSanHealthPortTypeFactory;
            _vSanReportSystemFacade = vSanReportSystemFacade;
            _vimClusterVsanVcDiskManagementSystemFacade = vimClusterVsanVcDiskManagementSystemFacade;
            _scsiLunTranslator = new ScsiLunTranslator();
            _logger = logger;
        }

        public async Task<List<ClusterComputeResource>> GetList(ClientSession session)
        {
            _logger.LogInformation("Starting cluster compute resource data retrieval");
            // Lazy means the health port is created only when the first storage-enabled cluster is
            // reached; when no cluster has it enabled, the port is never created.
            var vSanHealthPortType = new Lazy<VsanhealthPortType>(() => _vSanHealthPortTypeFactory.Create(session));
            var clusterComputeResourceManagedEntities = await _managedEntityModel.Get(session, new ClusterComputeResourceDescriptor(), new[] { "name", "datastore", "host", "configurationEx", "parent" }, true);
            _logger.LogInformation("Retrieved {ClusterCount} cluster compute resource entities from vSphere", clusterComputeResourceManagedEntities.Count);
            var result = new List<ClusterComputeResource>();
            foreach (var clusterManagedEntity in clusterComputeResourceManagedEntities)
            {
                var cluster = CreateClusterComputeResource(clusterManagedEntity);
                // Clusters are handled one after another, so each storage query finishes before
                // the next cluster is mapped.
                if (cluster.IsVSan)
                {
                    _logger.LogDebug("Retrieving vSAN space usage for cluster {ClusterName}", cluster.Name);
                    await GetVsanSpaceUsage(cluster, vSanHealthPortType.Value, clusterManagedEntity);
                }
                result.Add(cluster);
            }
            _logger.LogInformation("Cluster compute resource retrieval completed. Retrieved: {ClusterCount}", result.Count);

            return result;
        }

        private ClusterComputeResource CreateClusterComputeResource(Dictionary<string, object> clusterManagedEntity)
        {
            // If configurationEx is null or of another type, the as cast gives null and IsVSan
            // comes out false.
            var configurationExtended = clusterManagedEntity["configurationEx"] as ClusterConfigInfoEx;
            // The "host" and "datastore" values must be reference arrays and "parent" a single
            // reference; "obj" is not in the requested property list but supplies the cluster's
            // own reference.
            return new ClusterComputeResource
            {
                Name = clusterManagedEntity["name"].ToString(),
                IsVSan = configurationExtended?.vsanConfigInfo?.enabledSpecified == true && configurationExtended.vsanConfigInfo.enabled,
                HostSystemManagedObjectIds = ((ManagedObjectReference[])clusterManagedEntity["host"]).Select((reference => reference.Value)).ToList(),
                DatastoreManagedObjectIds = ((ManagedObjectReference[])clusterManagedEntity["datastore"]).Select((reference => reference.Value)).ToList(),
                ParentFolderManagedObjectId = ((ManagedObjectReference)clusterManagedEntity["parent"]).Value,
                ManagedObjectId = ((ManagedObjectReference)clusterManagedEntity["obj"]).Value
            };
        }

        private async Task GetVsanSpaceUsage(ClusterComputeResource cluster, VsanhealthPortType vSanHealthPortType, Dictionary<string, object> clusterManagedEntity)
        {
            try
            {
                // Queried by the cluster's managed object id string; a null result leaves both
                // capacity fields unset, but the disk query still runs.
                var vsanSpaceUsage = await _vSanReportSystemFacade.GetVsanSpaceUsage(vSanHealthPortType, ((ManagedObjectReference)clusterManagedEntity["obj"]).Value);
                if (vsanSpaceUsage != null)
                {
                    // Free capacity becomes null when freeCapacityBSpecified is false, while total
                    // capacity is always copied.
                    cluster.VSanFreeCapacityBytes = vsanSpaceUsage.freeCapacityBSpecified ? vsanSpaceUsage.freeCapacityB : null;
                    cluster.VSanTotalCapacityBytes = vsanSpaceUsage.totalCapacityB;
                }
                _logger.LogDebug("Getting GetVsanManagedDisks");
                // Disks are queried only after space usage returns, and an exception from either
                // call reaches the same catch.
                await GetVsanManagedDisks(cluster, vSanHealthPortType, clusterManagedEntity);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"Exception occurred in GetVsanSpaceUsage: {exception.GetDetails()}");
                // Capacity values already set before a failing disk query stay on the cluster,
                // even though IsVSan is now false.
                cluster.IsVSan = false;
            }
        }

        private async Task GetVsanManagedDisks(ClusterComputeResource cluster, VsanhealthPortType vSanHealthPortType, Dictionary<string, object> clusterManagedEntity)
        {
            // The map is rebuilt with one entry per host id; a host id listed twice would make Add
            // throw ArgumentException.
            cluster.HostSystemIdToVSanManagedDisksMap = new Dictionary<string, List<ScsiLun>>();
            foreach (var hostSystemId in cluster.HostSystemManagedObjectIds)
            {
                var queryVsanManagedDiskResult = await _vimClusterVsanVcDiskManagementSystemFacade.QueryVsanManagedDisks(vSanHealthPortType, hostSystemId);
                // Disks from all storage pools of the host are flattened into one list; a null
                // pool array gives a null list, a pool with a null disk array counts as empty, and
                // null disk entries stay in the list as null items.
                var vsanManagedDisks = queryVsanManagedDiskResult.storagePools?.SelectMany(storagePool => storagePool.storagePoolDisks ?? Enumerable.Empty<VimVsanHostStoragePoolDiskInfo>(), (storagePool, storagePoolDisk) =>
                {
                    if (storagePoolDisk == null)
                    {
                        return null;
                    }
                    return _scsiLunTranslator.Translate(storagePoolDisk);
                }).ToList();
                // A host with no disks is stored as null, not as an empty list: for example, two
                // pools with empty disk arrays give an empty list, which is then stored as null.
                cluster.HostSystemIdToVSanManagedDisksMap.Add(hostSystemId, vsanManagedDisks != null && vsanManagedDisks.Any() ? vsanManagedDisks : null);
            }
        }
    }
}
