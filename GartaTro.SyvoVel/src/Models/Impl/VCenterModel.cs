using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Impl;
using GartaTro.SyvoVel.DomainObjects.VCenter;
using GartaTro.SyvoVel.Resources;
using GartaTro.vSphere.Client.Controllers;
using GartaTro.vSphere.Client.DomainObjects;
using AboutInfo = GartaTro.SyvoVel.DomainObjects.VCenter.AboutInfo;
using Cluster = GartaTro.SyvoVel.DomainObjects.VCenter.Cluster;
using Datacenter = GartaTro.SyvoVel.DomainObjects.VCenter.Datacenter;
using Disk = GartaTro.SyvoVel.DomainObjects.Disk;
using IDatacenterController = GartaTro.vSphere.Client.Controllers.IDatacenterController;

namespace GartaTro.SyvoVel.Models.Impl
{
    /// <summary>
    /// Every call logs in with the credential's first login, reads what it needs and logs out
    /// again. Discovered hosts are reached through the vCenter: their ServerAddress is the vCenter
    /// address, which is also their "DiscoveryEndpoint".
    /// </summary>
    public class VCenterModel : IVCenterModel
    {
        private const string FolderType = "Folder";
        private const string ComputeResourceType = "ComputeResource";
        private const string ClusterComputeResourceType = "ClusterComputeResource";

        private readonly IClientSessionController _clientSessionController;
        private readonly IServiceContentController _serviceContentController;
        private readonly IDatacenterController _datacenterController;
        private readonly IFolderController _folderController;
        private readonly IComputeResourceController _computeResourceController;
        private readonly IClusterComputeResourceController _clusterComputeResourceController;
        private readonly IHostSystemController _hostSystemController;
        private readonly IDatastoreController _datastoreController;
        private readonly IStepProgressHandlerFactory _stepProgressHandlerFactory;
        private readonly ITrace _logger;

        public VCenterModel(IClientSessionController clientSessionController, IServiceContentController serviceContentController, IDatacenterController datacenterController,
            IFolderController folderController, IComputeResourceController computeResourceController, IClusterComputeResourceController clusterComputeResourceController,
            IHostSystemController hostSystemController, IDatastoreController datastoreController, IStepProgressHandlerFactory stepProgressHandlerFactory, ITrace logger)
        {
            _clientSessionController = clientSessionController;
            _serviceContentController = serviceContentController;
            _datacenterController = datacenterController;
            _folderController = folderController;
            _computeResourceController = computeResourceController;
            _clusterComputeResourceController = clusterComputeResourceController;
            _hostSystemController = hostSystemController;
            _datastoreController = datastoreController;
            _stepProgressHandlerFactory = stepProgressHandlerFactory;
            _logger = logger;
        }

        /// <summary>
        /// A host agent ("HostAgent") is a single ESXi server; anything else is a vCenter.
        /// </summary>
        public async Task<AboutInfo> GetAboutInfo(string serverAddress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var aboutInfo = await _serviceContentController.GetAboutInfo(serverAddress);
            return new AboutInfo
            {
                ApiType = aboutInfo.ApiType == VSphereApiType.HostAgent ? ApiType.Server : ApiType.VirtualCenter,
                Version = aboutInfo.Version,
                InstanceUuid = aboutInfo.InstanceUuid
            };
        }

        /// <summary>
        /// Each datacenter lists the clusters found under its host folder (sub-folders included);
        /// its host ids are those of every compute resource there, clustered or standalone.
        /// </summary>
        public async Task<List<Datacenter>> GetDatacenters(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            var progressHandler = _stepProgressHandlerFactory.Get(progressReport, 2, _logger);
            progressHandler.NextStep("Connecting to " + serverAddress);
            var session = await Login(serverAddress, remoteCredential);
            try
            {
                progressHandler.NextStep("Reading the datacenters");
                var instanceUuid = _serviceContentController.GetAboutInfo(session).InstanceUuid;
                var folders = (await _folderController.GetList(session)).ToDictionary(folder => folder.ManagedObjectId);
                var computeResources = (await _computeResourceController.GetList(session)).ToDictionary(computeResource => computeResource.ManagedObjectId);
                var clusters = (await _clusterComputeResourceController.GetList(session)).ToDictionary(cluster => cluster.ManagedObjectId);
                cancellationToken.ThrowIfCancellationRequested();

                var datacenters = new List<Datacenter>();
                foreach (var datacenter in await _datacenterController.GetList(session))
                {
                    var children = GetComputeResourceReferences(datacenter.HostFolderManagedObjectId, folders);
                    var datacenterClusters = children.Where(child => child.Type == ClusterComputeResourceType && clusters.ContainsKey(child.Value))
                        .Select(child => clusters[child.Value])
                        .Select(cluster => new Cluster
                        {
                            ManagedObjectId = cluster.ManagedObjectId,
                            Name = cluster.Name,
                            HostSystemManagedObjectIds = cluster.HostSystemManagedObjectIds ?? new List<string>(),
                            DatastoreManagedObjectIds = cluster.DatastoreManagedObjectIds ?? new List<string>()
                        }).ToList();
                    var hostIds = children.Where(child => computeResources.ContainsKey(child.Value))
                        .SelectMany(child => computeResources[child.Value].HostSystemManagedObjectIds ?? new List<string>())
                        .Concat(datacenterClusters.SelectMany(cluster => cluster.HostSystemManagedObjectIds))
                        .Distinct().ToList();

                    datacenters.Add(new Datacenter
                    {
                        ManagedObjectId = datacenter.ManagedObjectId,
                        Name = datacenter.Name,
                        VCenterInstanceUuid = instanceUuid,
                        Clusters = datacenterClusters,
                        HostSystemManagedObjectIds = hostIds,
                        DatastoreManagedObjectIds = datacenter.DatastoreManagedObjectIds ?? new List<string>()
                    });
                }

                progressHandler.Complete(Language.Finished);
                return datacenters;
            }
            finally
            {
                await _clientSessionController.Logout(session);
            }
        }

        /// <summary>
        /// Every host of the filter (all hosts without one) becomes a hypervisor server. Its disks
        /// are the datastores only it mounts; datastores that several hosts of its cluster mount
        /// are the cluster's shared disks.
        /// </summary>
        public async Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, IServerFilter filter, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            var vCenterFilter = filter as VCenterServerFilter;
            var progressHandler = _stepProgressHandlerFactory.Get(progressReport, 2, _logger);
            progressHandler.NextStep("Connecting to " + serverAddress);
            var session = await Login(serverAddress, remoteCredential);
            try
            {
                progressHandler.NextStep("Reading the hosts and datastores");
                var instanceUuid = _serviceContentController.GetAboutInfo(session).InstanceUuid;
                var hosts = vCenterFilter?.HostSystemManagedObjectIds == null
                    ? await _hostSystemController.GetList(session)
                    : vCenterFilter.HostSystemManagedObjectIds.Any() ? await _hostSystemController.GetList(session, vCenterFilter.HostSystemManagedObjectIds) : new List<HostSystem>();
                var datastores = vCenterFilter?.DatastoreManagedObjectIds == null
                    ? await _datastoreController.GetList(session)
                    : vCenterFilter.DatastoreManagedObjectIds.Any() ? await _datastoreController.GetList(session, vCenterFilter.DatastoreManagedObjectIds) : new List<Datastore>();
                var clusters = await _clusterComputeResourceController.GetList(session);
                cancellationToken.ThrowIfCancellationRequested();

                var credential = remoteCredential.Credentials.First();
                var servers = new List<Server>();
                foreach (var host in hosts)
                {
                    var hostDatastores = datastores.Where(datastore => datastore.DatastoreHostManagedIds?.Contains(host.ManagedObjectId) == true).ToList();
                    var hostCluster = clusters.FirstOrDefault(cluster => cluster.HostSystemManagedObjectIds?.Contains(host.ManagedObjectId) == true);
                    var sharedDatastores = hostCluster == null
                        ? new List<Datastore>()
                        : hostDatastores.Where(datastore => datastore.DatastoreHostManagedIds.Count(hostId => hostCluster.HostSystemManagedObjectIds.Contains(hostId)) > 1).ToList();

                    servers.Add(new Server
                    {
                        Id = instanceUuid + "_" + host.ManagedObjectId,
                        Name = host.Name,
                        ServerAddress = serverAddress,
                        OperatingSystem = host.OperatingSystem,
                        Domain = host.Domain,
                        Username = credential.Username,
                        Password = credential.Password,
                        CommunicationProtocol = CommunicationProtocol.ApiMetricService,
                        IsHypervisor = true,
                        GuestVirtualMachinesCount = host.VirtualMachineManagedIds?.Count() ?? 0,
                        Disks = hostDatastores.Except(sharedDatastores).Select(ToDisk).ToList(),
                        Cluster = hostCluster == null ? null : new DomainObjects.Cluster
                        {
                            Name = hostCluster.Name,
                            NodeHostnames = hosts.Where(node => hostCluster.HostSystemManagedObjectIds.Contains(node.ManagedObjectId)).Select(node => node.Name).ToList(),
                            SharedDisks = sharedDatastores.Select(ToDisk).ToList()
                        },
                        RemoteCredential = remoteCredential,
                        ServerAttributes = new Dictionary<string, string>
                        {
                            { "DiscoveryEndpoint", serverAddress },
                            { "VCenterInstanceUuid", instanceUuid },
                            { "CaptureGuestVmPerformance", (vCenterFilter?.CaptureGuestVmPerformance ?? false).ToString() }
                        }
                    });
                }

                progressHandler.Complete(Language.Finished);
                return servers;
            }
            finally
            {
                await _clientSessionController.Logout(session);
            }
        }

        private Task<IClientSession> Login(string serverAddress, IRemoteCredential remoteCredential)
        {
            var credential = remoteCredential.Credentials.First();
            return _clientSessionController.Login(serverAddress, credential.Username, credential.Password);
        }

        private static Disk ToDisk(Datastore datastore) => new Disk { Name = datastore.Name, CapacityBytes = (long)datastore.CapacityBytes };

        /// <summary>
        /// The compute resources and clusters under a folder, following sub-folders.
        /// </summary>
        private static List<ManagedObjectReference> GetComputeResourceReferences(string folderId, IDictionary<string, Folder> folders)
        {
            var references = new List<ManagedObjectReference>();
            if (folderId == null || !folders.TryGetValue(folderId, out var folder) || folder.ChildManagedObjectReferences == null)
            {
                return references;
            }

            foreach (var child in folder.ChildManagedObjectReferences)
            {
                if (child.Type == FolderType)
                {
                    references.AddRange(GetComputeResourceReferences(child.Value, folders));
                }
                else if (child.Type == ComputeResourceType || child.Type == ClusterComputeResourceType)
                {
                    references.Add(child);
                }
            }

            return references;
        }
    }
}
