/*
 * Reads nodes, pods with their containers and volumes, and stateful sets from the Kubernetes API
 * through _connector, and maps them into the shared _inventory. Each Get method requests one
 * endpoint, checks the response with CheckGetAsyncOutput, and deserializes it with
 * OnJsonDeserializeError attached, so bad elements are logged rather than thrown. It then skips
 * items whose UID already sits in the matching inventory list and appends the new ones.
 * SetNodesNonTerminatedPods reads both _inventory.Nodes and _inventory.PodsAndContainers, so it
 * gives counts only once nodes and pods have both been collected.
 */
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Kubernetes.DataModel.Helpers;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.NodeStats;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.StatefulSets;
using Volume = GartaTro.AssetType.Kubernetes.DataModel.JsonSourceModels.Pods.Volume;
using GartaTro.AssetType.Kubernetes.Models;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Kubernetes.Helpers
{
    public partial class KubernetesTarget
    {
        /// <summary>
        /// Sets each node's NonTerminatedPods to the number of pods on that node whose Phase is
        /// exactly "Running". For example, a node with three pods (two Running, one Pending) gets
        /// 2. Pods in any other phase are not counted.
        /// </summary>
        private void SetNodesNonTerminatedPods()
        {
            // When no pods have been collected, it leaves every node's existing count untouched
            // instead of resetting it to zero.
            if (_inventory.PodsAndContainers == null) return;

            foreach (var node in _inventory.Nodes)
            {
                node.NonTerminatedPods = _inventory.PodsAndContainers?.
                    Count(x => x.NodeName == node.NodeName && x.Phase == "Running") ??
                    0;
            }
        }

        /// <summary>
        /// The optional flag is passed straight to the connector. The cluster argument is stored on
        /// every node, while log lines and the callback use _config.ServerAddress instead.
        /// </summary>
        private async Task GetKubernetesNodesAsync(string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional)
        {
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting Node information for host {_config.ServerAddress}...");
            var getAsyncResponse = await _connector.GetAsync("api/v1/nodes", progress, cancellationToken, optional);
            // On a failed or unusable response it returns without logging END and without changing
            // _inventory.Nodes.
            if (!CheckGetAsyncOutput(getAsyncResponse, "api/v1/nodes"))
                return;

            // Because the error handler marks each error as handled, a malformed element does not
            // abort the parse. The affected members are left at their defaults, which is why the
            // mapping below null-checks almost every path.
            KubernetesNodeRoot sourceNodes = JsonConvert.DeserializeObject<KubernetesNodeRoot>(getAsyncResponse.ToString(), new JsonSerializerSettings
            {
                Error = (sender, args) => OnJsonDeserializeError(sender, args)
            });

            // A missing root, a null Items list and an empty Items list are all treated as a
            // cluster with no nodes.
            if (sourceNodes == null || !(sourceNodes.Items?.Any() ?? false))
            {
                
                // The caller is told through the callback as well as through the inventory status,
                // and the node list is left as it was.
                _callback.Invoke(new KubernetesCallbackAction
                {
                    Cluster = _config.ServerAddress,
                    Status = ClusterStatus.NoNodesReported
                });

                _inventory.Status = "Warning";
                _inventory.Message = "There are no Nodes in this Cluster";

                return;
            }

            List<KubernetesNode> targetNodes = new List<KubernetesNode>();
            foreach (var sourceNode in sourceNodes.Items)
            {
                // Cancellation is checked once per node, so a cancelled scan stops between nodes
                // and adds nothing from this pass.
                cancellationToken.ThrowIfCancellationRequested();

                // A node whose UID matches one already in the inventory, ignoring case, is
                // skipped. Running the method again over the same cluster therefore does not add
                // that node twice.
                if (_inventory.Nodes.Any(x => x.UID.Equals(sourceNode.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                {
                    _trace.Log(LogLevel.Debug, $"KubernetesAdapter - detected this item {sourceNode.Metadata?.Uid} was already scanned ... skipping ");
                    continue;
                }

                _trace.Log(LogLevel.Debug, $"KubernetesAdapter - starting to build node {sourceNode.Metadata?.Name}");

                // Missing values fall back to defaults. The count fields become 0, ProviderId
                // becomes "N/A", and the string fields stay null. Addresses, conditions, role,
                // image sizes, CPU and sizes are derived by extension methods that take the
                // possibly null source collection or value.
                var k8sNode = new KubernetesNode()
                {
                    NodeName = sourceNode.Metadata?.Name,
                    UID = sourceNode.Metadata?.Uid,
                    Cluster = cluster,
                    MachineId = sourceNode.Status?.NodeInfo?.MachineID,
                    Os = sourceNode.Status?.NodeInfo?.OperatingSystem,
                    OsImage = sourceNode.Status?.NodeInfo?.OsImage,
                    SystemUUID = sourceNode.Status?.NodeInfo?.SystemUUID,
                    Architecture = sourceNode.Status?.NodeInfo?.Architecture,
                    KubletVersion = sourceNode.Status?.NodeInfo?.KubeletVersion,
                    KubeProxyVersion = sourceNode.Status?.NodeInfo?.KubeProxyVersion,
                    ContainerRunTimeVersion = sourceNode.Status?.NodeInfo?.ContainerRuntimeVersion,
                    PodCIDRs = sourceNode.Spec?.PodCIDR,
                    CreationTimeStamp = sourceNode.Metadata?.CreationTimestamp,
                    ImagesNumber = sourceNode.Status?.Images?.Count ?? 0,
                    VolumesInUse = sourceNode.Status?.VolumesInUse?.Count ?? 0,
                    VolumesAttached = sourceNode.Status?.VolumesAttached?.Count ?? 0,
                    ProviderId = sourceNode.Spec?.ProviderId ?? "N/A",
                    InternalIp = (sourceNode.Status?.Addresses).GetAddress("InternalIP"),
                    ExternalIp = (sourceNode.Status?.Addresses).GetAddress("ExternalIP"),
                    Ipv4Address = sourceNode.Metadata?.Annotations?.ProjectcalicoOrgIPv4Address,
                    IsNodeReady = (sourceNode.Status?.Conditions).GetConditionStatus("Ready"),
                    HasDiskPressure = (sourceNode.Status?.Conditions).GetConditionStatus("DiskPressure"),
                    HasPIDPressure = (sourceNode.Status?.Conditions).GetConditionStatus("PidPressure"),
                    HasMemoryPressure = (sourceNode.Status?.Conditions).GetConditionStatus("MemoryPressure"),
                    HasNetworkUnavailable = (sourceNode.Status?.Conditions).GetConditionStatus("NetworkUnavailable"),
                    Role = (sourceNode.Metadata?.Labels).GetNodeRole(),
                    TotalImagesSizeBytes = (sourceNode.Status?.Images).GetAllImageSizeBytes(),
                    TotalCpu = (sourceNode.Status?.Capacity?.Cpu).GetCpuCountFromMillicoreValue(),
                    AllocatableCpu = (sourceNode.Status?.Allocatable?.Cpu).GetCpuCountFromMillicoreValue(),
                    TotalMemoryBytes = (sourceNode.Status?.Capacity.Memory).GetNodeItemSizeFromString(StorageSizeUnit.KB, StorageSizeUnit.Bytes),
                    AllocatableMemoryBytes = (sourceNode.Status?.Allocatable?.Memory).GetNodeItemSizeFromString(StorageSizeUnit.KB, StorageSizeUnit.Bytes),
                    TotalEphemeralStorageBytes = (sourceNode.Status?.Capacity?.EphemeralStorage).GetNodeItemSizeFromString(StorageSizeUnit.Bytes, StorageSizeUnit.Bytes),
                    AllocatableEphemeralStorageBytes = (sourceNode.Status?.Allocatable?.EphemeralStorage).GetNodeItemSizeFromString(StorageSizeUnit.Bytes, StorageSizeUnit.Bytes),
                };

                // Nodes are gathered in a local list and merged only after the loop. A
                // cancellation thrown inside the loop therefore leaves the inventory without
                // partial results.
                targetNodes.Add(k8sNode);
            }

            // This pass's nodes are appended, so nodes kept from an earlier pass and skipped
            // above as duplicates stay in the list.
            _inventory.Nodes = _inventory.Nodes.Concat(targetNodes).ToList();
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - END Collecting Node information for host {_config.ServerAddress}...");
        }

        /// <summary>
        /// Returns only the pods built in this call, not the whole inventory list. Returns null
        /// when the response check fails or the parsed body has no Items, so callers must handle
        /// null. An empty Items list gives an empty list.
        /// </summary>
        private async Task<List<KubernetesPodAndContainers>> GetKubernetesPodsContainersAndVolumesAsync(string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting Pods, Containers and Volumes information for host {_config.ServerAddress}...");
            string previousNodeName = "";
            // The request always passes true for the optional flag, unlike the node request, which
            // passes the caller's value.
            var getAsyncResponse = await _connector.GetAsync("api/v1/pods", progress, cancellationToken, true);

            if (!CheckGetAsyncOutput(getAsyncResponse, "api/v1/pods"))
                return null;
            KubernetesNodeStatsRoot nodeStatsresponse = new KubernetesNodeStatsRoot();

            KubernetesPodsRoot sourcePods = JsonConvert.DeserializeObject<KubernetesPodsRoot>(getAsyncResponse.ToString(), new JsonSerializerSettings
            {
                Error = (sender, args) => OnJsonDeserializeError(sender, args)
            });

            if (sourcePods == null || sourcePods.Items == null)
                return null;

            var targetPods = new List<KubernetesPodAndContainers>();
            var targetVolumes = new List<KubernetesVolume>();

            foreach (var sourcePod in sourcePods.Items)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Duplicate pods are detected by UID, ignoring case, against the inventory. Only
                // pods from earlier passes are compared, and a skipped pod also contributes no
                // containers or volumes.
                if (_inventory.PodsAndContainers.Any(x => x.UID.Equals(sourcePod.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                {
                    _trace.Log(LogLevel.Debug, $"KubernetesAdapter - detected this item {sourcePod.Metadata?.Uid} was already scanned ... skipping ");
                    continue;
                }

                _trace.Log(LogLevel.Debug, $"KubernetesAdapter - starting to build Pod {sourcePod.Metadata?.Name}");

                // The pod keeps the raw Volumes list from its spec, and each volume is also
                // flattened into a KubernetesVolume below. Priority defaults to 0, and the empty
                // Containers list is filled next.
                KubernetesPodAndContainers targetPod = new KubernetesPodAndContainers()
                {
                    PodName = sourcePod.Metadata?.Name,
                    UID = sourcePod.Metadata?.Uid,
                    Cluster = cluster,
                    NameSpace = sourcePod.Metadata?.Namespace,
                    NodeName = sourcePod.Spec?.NodeName,
                    HostName = sourcePod.Spec?.Hostname,
                    Phase = sourcePod.Status.Phase,
                    HostIp = sourcePod.Status?.HostIP,
                    PodIp = sourcePod.Status?.PodIP,
                    QosClass = sourcePod.Status?.QosClass,
                    DnsPolicy = sourcePod.Spec?.DnsPolicy,
                    RestartPolicy = sourcePod.Spec?.RestartPolicy,
                    SchedulerName = sourcePod.Spec?.SchedulerName,
                    Priority = sourcePod.Spec?.Priority ?? 0,
                    PriorityClassName = sourcePod.Spec?.PriorityClassName,
                    CreationTimeStamp = sourcePod.Metadata?.CreationTimestamp,
                    StartTime = sourcePod.Status?.StartTime,
                    IsInitialized = (sourcePod.Status?.Conditions).GetConditionStatus("Initialized"),
                    IsReady = (sourcePod.Status?.Conditions).GetConditionStatus("Ready"),
                    AreContainersReady = (sourcePod.Status?.Conditions).GetConditionStatus("ContainersReady"),
                    IsPodScheduled = (sourcePod.Status?.Conditions).GetConditionStatus("PodScheduled"),
                    Volumes = sourcePod.Spec?.Volumes,
                    Containers = new List<KubernetesContainer>()
                };

                // A pod whose spec has no containers keeps its empty Containers list rather than
                // null.
                if (sourcePod.Spec?.Containers != null)
                {
                    foreach (Container sourceContainer in sourcePod.Spec.Containers)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // Each container repeats its pod's name, node and host name, so it can be
                        // read without its pod. CPU limits are parsed into an integer, but CPU
                        // requests are kept as the raw string. Memory strings are converted with
                        // MB given as the source unit and bytes as the target.
                        KubernetesContainer targetContainer = new KubernetesContainer()
                        {
                            ContainerName = sourceContainer.Name,
                            PodName = targetPod.PodName,
                            NodeName = targetPod.NodeName,
                            HostName = targetPod.HostName,
                            Cluster = cluster,
                            Image = sourceContainer.Image,
                            ImagePullPolicy = sourceContainer.ImagePullPolicy,
                            CpuLimit = (sourceContainer.Resources?.Limits?.Cpu).GetIntFromString(),
                            CpuRequests = sourceContainer.Resources?.Requests?.Cpu,
                            MemoryLimitBytes = (sourceContainer.Resources?.Limits?.Memory).GetSizeValueFromString(StorageSizeUnit.MB, StorageSizeUnit.Bytes),
                            MemoryRequestsBytes = (sourceContainer.Resources?.Requests?.Memory).GetSizeValueFromString(StorageSizeUnit.MB, StorageSizeUnit.Bytes),
                        };

                        targetPod.Containers.Add(targetContainer);
                    }
                }

                if (previousNodeName != targetPod?.NodeName)
                {
                    previousNodeName = targetPod.NodeName;
                }

                // Volumes are mapped from the same spec list stored on the pod. Each one is tagged
                // with the pod name and node name from the source pod.
                if (sourcePod.Spec?.Volumes != null)
                {
                    foreach (Volume sourceVolume in sourcePod.Spec.Volumes)
                    {
                        // Volume cancellation sits inside the pod loop, so a cancelled scan can
                        // stop partway through one pod's volumes. Because the inventory is merged
                        // only after the loop, none of that pass is kept.
                        cancellationToken.ThrowIfCancellationRequested();

                        KubernetesVolume targetVolume = new KubernetesVolume()
                        {
                            VolumeName = sourceVolume?.Name,
                            PodName = sourcePod.Metadata?.Name,
                            NodeName = sourcePod.Spec?.NodeName,
                            Cluster = cluster,
                            VolumeType = sourceVolume?.VolumeType
                        };

                        targetVolumes.Add(targetVolume);
                    }
                }

                // The pod is added after its containers and volumes are built. So a pod is kept in
                // this pass only if its volumes made it into targetVolumes too.
                targetPods.Add(targetPod);
            }

            // Pods and volumes are both appended here, so an entry skipped above as a duplicate
            // stays in the lists.
            _inventory.PodsAndContainers = _inventory.PodsAndContainers.Concat(targetPods).ToList();
            _inventory.Volumes = _inventory.Volumes.Concat(targetVolumes).ToList();

            _trace.Log(LogLevel.Info, $"KubernetesAdapter - END Collecting Pods, Containers and Volumes information for host {_config.ServerAddress}...");
            return targetPods;
        }

        /// <summary>
        /// Logs the JSON path and message of each deserialization error as a warning. It then marks
        /// the error handled so Json.NET continues with the rest of the document instead of
        /// throwing.
        /// </summary>
        private void OnJsonDeserializeError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs e)
        {
            _trace.Warn($"Element {e.ErrorContext.Path}: {e.ErrorContext.Error.Message}");
            e.ErrorContext.Handled = true;
        }

        /// <summary>
        /// Unlike the node method, an empty or missing Items list raises no callback or warning
        /// status. The method still logs END and merges an empty list into the inventory.
        /// </summary>
        private async Task GetKubernetesStatefulSetsAsync(string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - START Collecting StatefulSets information for host {_config.ServerAddress}...");
   
            var sets = new List<KubernetesStatefulSet>();

            // The request always passes true for the optional flag.
            var getAsyncResponse = await _connector.GetAsync("apis/apps/v1/statefulsets", progress, cancellationToken, true);
            // A failed response check returns before END is logged and leaves
            // _inventory.StatefulSets unchanged.
            if (!CheckGetAsyncOutput(getAsyncResponse, "apis/apps/v1/statefulsets"))
                return;

            var statefulsets = JsonConvert.DeserializeObject<KubernetesStatefulSetsRoot>(getAsyncResponse.ToString(), new JsonSerializerSettings
            {
                Error = (sender, args) => OnJsonDeserializeError(sender, args)
            });

            if (statefulsets?.Items != null)
            {
                foreach (var sourceSet in statefulsets.Items)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Stateful sets already in the inventory, matched by UID ignoring case, are
                    // skipped, which keeps repeated scans from adding them twice.
                    if (_inventory.StatefulSets.Any(x => x.UID.Equals(sourceSet.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, $"KubernetesAdapter - detected this item {sourceSet.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, $"KubernetesAdapter - starting to build StatefulSet {sourceSet.Metadata?.Name}");

                    // Replica counts, the collision count and the termination grace period default
                    // to 0 when absent. Names, revisions, policies and the template's pod settings
                    // stay null when absent.
                    var k8sStatefulSet = new KubernetesStatefulSet()
                    {
                        StatefulSetName = sourceSet.Metadata?.Name,
                        UID = sourceSet.Metadata?.Uid,
                        Cluster = cluster,
                        NameSpace = sourceSet.Metadata?.Namespace,
                        PodManagementPolicy = sourceSet.Spec?.PodManagementPolicy,
                        NumberOfReplicas = sourceSet.Spec?.Replicas ?? 0,
                        AvailableReplicas = sourceSet.Status?.AvailableReplicas ?? 0,
                        ReadyReplicas = sourceSet.Status?.ReadyReplicas ?? 0,
                        UpdatedReplicas = sourceSet.Status?.UpdatedReplicas ?? 0,
                        CollisionCount = sourceSet.Status?.CollisionCount ?? 0,
                        CurrentRevision = sourceSet.Status?.CurrentRevision,
                        UpdatedRevision = sourceSet.Status?.UpdateRevision,
                        UpdateStategy = sourceSet.Spec?.UpdateStrategy?.Type,
                        SchedulerName = sourceSet.Spec?.Template?.Spec.SchedulerName,
                        TerminationGracePeriodSeconds = sourceSet.Spec?.Template?.Spec?.TerminationGracePeriodSeconds ?? 0,
                        DnsPolicy = sourceSet.Spec?.Template?.Spec?.DnsPolicy,
                        HostName = sourceSet.Spec?.Template?.Spec?.HostName
                    };

                    // The stateful sets built here are held in sets until the loop ends, so a
                    // cancellation leaves the inventory unchanged.
                    sets.Add(k8sStatefulSet);
                }
            }

            // END is logged just before the merge, so it appears even when no items were parsed.
            _trace.Log(LogLevel.Info, $"KubernetesAdapter - END Collecting StatefulSets information for host {_config.ServerAddress}...");

            _inventory.StatefulSets = _inventory.StatefulSets.Concat(sets).ToList();
        }
    }
}
