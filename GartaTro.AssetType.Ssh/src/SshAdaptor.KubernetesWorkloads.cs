/*
 * Gathers a cluster's volume snapshots, replica sets, stateful sets, pods, containers and pod
 * volumes by running elevated kubectl commands on the connected host, parsing the JSON output with
 * Newtonsoft.Json and mapping each item into flat inventory records. Each collector follows the
 * same path: run the command, stop on blank output, deserialize, skip items whose UID already
 * appears in the matching list of _info.KubernetesInformation, build new records, then store the
 * earlier records followed by the new ones. The pod method also loads persistent volumes and per-node stats summaries, which feed
 * the capacity figures of each pod volume, and it returns the pod list it stored. Every record is
 * stamped with the clusterIp argument as its Cluster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.NodeStats;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.ReplicaSets;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.StatefulSets;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.VolumeSnapshots;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Ssh.Client;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Ssh
{
    /// <summary>
    /// Collector ssh adapter.
    /// </summary>
    public partial class SshAdaptor : AssetAdaptorBase
    {
        #region commands
        #region k8s
        /// <summary>
        /// Runs kubernetes volume snapshots commands
        /// </summary>
        /// <param name="clusterIp"></param>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        private async Task RunKubernetesVolumeSnapshotsCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting VolumeSnapshots information for host " + _config.Host + "...");

            // The list is built separately and assigned only at the end, so the loop checks
            // duplicates against the stored list, which then holds its earlier records and the new ones.
            var volumeSnapshots = new List<KubernetesVolumeSnapshot>();

            // Unlike the other collectors, this command has no jq pipe, so the kubectl JSON is
            // parsed as it comes; --all-namespaces gives one list across every namespace.
            var sshCommand = CommandFactory.CreateElevatedCommand(
                "kubectl get VolumeSnapshots -o json --all-namespaces",
                SshCommandOptions.None, 30);
            
            // If this call throws, the assignment at the end is never reached and the stored
            // snapshot list keeps its earlier value.
            var volumeSnapshotsString = await Connector.ExecuteCommand(sshCommand, progress, cancellationToken, true);

            // Blank or whitespace-only output skips parsing, but the method still reaches the
            // final assignment, so the stored list keeps only its earlier entries.
            if (!string.IsNullOrWhiteSpace(volumeSnapshotsString))
            {
                var volumeSnapshotsRoot =
                    JsonConvert.DeserializeObject<KubernetesVolumeSnapshotsRoot>(volumeSnapshotsString);

                // DeserializeObject returns null for input such as the JSON literal null, and that
                // case is handled the same way as blank output.
                if (volumeSnapshotsRoot != null)
                {
                    // Each item is matched against the stored snapshots by UID, ignoring case; an
                    // item without metadata gives a null UID, which matches no stored entry
                    // because string.Equals with null returns false.
                    foreach (var sourceVolumeSnapshot in volumeSnapshotsRoot.Items)
                    {
                        // the VolumeSnapshot has already been collected, ignoring it
                        if (_info.KubernetesInformation.VolumeSnapshots.Any(snapshot => snapshot.Uid.Equals(sourceVolumeSnapshot.Metadata?.Uid,
                            StringComparison.OrdinalIgnoreCase)))
                        {
                            // This only logs and moves on, so the skipped item is not put in the
                            // new list.
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + sourceVolumeSnapshot.Metadata?.Uid + " was already scanned ... skipping ");
                            continue;
                        }

                        Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - starting to build VolumeSnapshot: " + sourceVolumeSnapshot.Metadata?.Name + " ...");

                        // Every Metadata, Spec and Status access is null-conditional, so a partly
                        // filled item yields null fields instead of throwing; ReadyToUse falls
                        // back to false when it is missing, and the restore size is converted by
                        // the helper, which is passed Gigabytes and Byte as the two units.
                        var newVolumeSnapshot = new KubernetesVolumeSnapshot
                        {
                            VolumeSnapshotName = sourceVolumeSnapshot.Metadata?.Name,
                            Uid = sourceVolumeSnapshot.Metadata?.Uid,
                            Cluster = clusterIp,
                            NameSpace = sourceVolumeSnapshot.Metadata?.Namespace,
                            VolumeSnapshotSource = sourceVolumeSnapshot.Spec?.Source?.PersistentVolumeClaimName,
                            ClassName = sourceVolumeSnapshot.Spec?.VolumeSnapshotClassName,
                            BoundVolumeSnapshotContentName = sourceVolumeSnapshot.Status?.BoundVolumeSnapshotContentName,
                            RestoreSizeBytes = KubernetesHelpers.GetSizeValueFromString(sourceVolumeSnapshot.Status?.RestoreSize, StorageSizeUnit.GB, StorageSizeUnit.B),
                            ReadyToUse = sourceVolumeSnapshot.Status?.ReadyToUse ?? false,
                            CreationTimestamp = sourceVolumeSnapshot.Metadata?.CreationTimestamp
                        };

                        volumeSnapshots.Add(newVolumeSnapshot);
                    }
                }
            }

            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting VolumeSnapshots information for host " + _config.Host + "...");

            // Assigning here replaces the stored list, so afterwards it holds the earlier snapshots
            // followed by those built in this call.
            volumeSnapshots.InsertRange(0, _info.KubernetesInformation.VolumeSnapshots);
            _info.KubernetesInformation.VolumeSnapshots = volumeSnapshots;
        }

        /// <summary>
        /// Runs kubernetes replicaset commands
        /// </summary>
        /// <param name="clusterIp"></param>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        private async Task RunKubernetesReplicaSetCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting ReplicaSets information for host " + _config.Host + "...");

            var replicaSets = new List<KubernetesReplicaSet>();

            // jq -c compacts the kubectl JSON onto one line before it comes back, so the remote
            // host needs jq for this pipeline to give output.
            var sshCommand = CommandFactory.CreateElevatedCommand("kubectl get ReplicaSets --all-namespaces -o json |jq -c", SshCommandOptions.None, 30);
            var replicaSetsString = await Connector.ExecuteCommand(sshCommand, progress, cancellationToken, true);

            if (!string.IsNullOrWhiteSpace(replicaSetsString))
            {
                // The output is parsed into the replica-set root model, and a null result skips
                // the loop.
                var replicaSetsRoot = JsonConvert.DeserializeObject<KubernetesReplicaSetsRoot>(replicaSetsString);

                if (replicaSetsRoot != null)
                {
                    // Matching by UID ignores case, the same rule the other collectors use.
                    foreach (var sourceSet in replicaSetsRoot.Items)
                    {
                        // the ReplicaSet has already been collected, ignoring it
                        if (_info.KubernetesInformation.ReplicaSets.Any(replicaSet => replicaSet.UID.Equals(sourceSet.Metadata?.Uid,
                            StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + sourceSet.Metadata?.Uid + " was already scanned ... skipping ");
                            continue;
                        }

                        Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - starting to build ReplicaSet " + sourceSet.Metadata?.Name);

                        // Counts default to 0 when spec or status lacks them, so a zero can mean
                        // none or not reported; restart policy, scheduler, grace period, DNS
                        // policy and host name come from the pod template inside the set's spec.
                        var newSet = new KubernetesReplicaSet
                        {
                            ReplicaSetName = sourceSet.Metadata?.Name,
                            UID = sourceSet.Metadata?.Uid,
                            Cluster = clusterIp,
                            NameSpace = sourceSet.Metadata?.Namespace,
                            RestartPolicy = sourceSet.Spec?.Template?.Spec.RestartPolicy,
                            NumberOfReplicas = sourceSet.Spec?.Replicas ?? 0,
                            AvailableReplicas = sourceSet.Status?.AvailableReplicas ?? 0,
                            ReadyReplicas = sourceSet.Status?.ReadyReplicas ?? 0,
                            FullyLabeledReplicas = sourceSet.Status?.FullyLabeledReplicas ?? 0,
                            SchedulerName = sourceSet.Spec?.Template?.Spec.SchedulerName,
                            TerminationGracePeriodSeconds = sourceSet.Spec?.Template?.Spec?.TerminationGracePeriodSeconds ?? 0,
                            DnsPolicy = sourceSet.Spec?.Template?.Spec?.DnsPolicy,
                            HostName = sourceSet.Spec?.Template?.Spec?.HostName
                        };

                        replicaSets.Add(newSet);
                    }
                }
            }

            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting ReplicaSets information for host " + _config.Host + "...");

            // The stored replica-set list is replaced with its earlier entries plus the results of this call.
            replicaSets.InsertRange(0, _info.KubernetesInformation.ReplicaSets);
            _info.KubernetesInformation.ReplicaSets = replicaSets;
        }

        /// <summary>
        /// Runs kubernetes statefulset commands
        /// </summary>
        /// <param name="clusterIp"></param>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        private async Task RunKubernetesStatefulSetCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting StatefulSets information for host " + _config.Host + "...");

            var statefulSets = new List<KubernetesStatefulSet>();

            // This is the same jq pipeline as for replica sets, applied to StatefulSet resources
            // in all namespaces.
            var sshCommand = CommandFactory.CreateElevatedCommand("kubectl get StatefulSet --all-namespaces -o json |jq -c", SshCommandOptions.None, 30);
            var statefulSetsString = await Connector.ExecuteCommand(sshCommand, progress, cancellationToken, true);

            if (!string.IsNullOrWhiteSpace(statefulSetsString))
            {
                var setsRoot = JsonConvert.DeserializeObject<KubernetesStatefulSetsRoot>(statefulSetsString);

                if (setsRoot != null)
                {
                    // Items whose UID is already stored are skipped, ignoring case, before any
                    // record is built.
                    foreach (var sourceSet in setsRoot.Items)
                    {
                        // the StatefulSet has already been collected, ignoring it
                        if (_info.KubernetesInformation.StatefulSets.Any(set => set.UID.Equals(sourceSet.Metadata?.Uid,
                            StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + sourceSet.Metadata?.Uid + " was already scanned ... skipping ");
                            continue;
                        }

                        Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - starting to build StatefulSet " + sourceSet.Metadata?.Name);

                        // Revisions and collision count come from status and the update strategy
                        // type from spec; the source's UpdateRevision maps to UpdatedRevision in
                        // the record, and missing numbers become 0.
                        var newSet = new KubernetesStatefulSet
                        {
                            StatefulSetName = sourceSet.Metadata?.Name,
                            UID = sourceSet.Metadata?.Uid,
                            Cluster = clusterIp,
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

                        statefulSets.Add(newSet);
                    }
                }
            }

            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting StatefulSets information for host " + _config.Host + "...");

            // The stored stateful-set list is replaced with its earlier entries plus the results of this call.
            statefulSets.InsertRange(0, _info.KubernetesInformation.StatefulSets);
            _info.KubernetesInformation.StatefulSets = statefulSets;
        }

        /// <summary>
        /// Runs kubernetes Pods, Containers and Volumes commands
        /// </summary>
        /// <param name="clusterIp"></param>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        private async Task<List<KubernetesPodAndContainers>> RunKubernetesPodsContainersAndVolumesCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting Pods, Containers and Volumes information for host " + _config.Host + "...");

            // Three kinds of kubectl call feed this method: the pod list, the persistent volume
            // list and, for each node, the stats summary.
            var podsSshCommand = CommandFactory.CreateElevatedCommand("kubectl get pods --all-namespaces -o json | jq -c",
                SshCommandOptions.None, 30);

            var getPodsString = await Connector.ExecuteCommand(podsSshCommand, progress, cancellationToken, true);

            // The persistent volumes are fetched before the pod output is checked, so this call
            // runs even when the pod list turns out blank.
            var persistentVolumesString = await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                SshCommandOptions.None, 30), progress, cancellationToken, true);

            // Blank pod output returns null without touching the stored pods or volumes.
            if (string.IsNullOrWhiteSpace(getPodsString))
            {
                return null;
            }

            // This holds the node whose stats are loaded in nodeStats; starting empty forces a
            // fetch for the first pod unless that pod's node name is itself the empty string.
            string currentNodeName = string.Empty;
            // This empty object is used only until the first fetch; after a fetch nodeStats may
            // become null, and the volume helpers then receive null.
            var nodeStats = new KubernetesNodeStatsRoot();
            // This is null when the output is blank, and it is passed to the total-capacity helper
            // as it is.
            var persistentVolumes = string.IsNullOrWhiteSpace(persistentVolumesString) ? null : JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(persistentVolumesString);
            
            var podsRoot = JsonConvert.DeserializeObject<KubernetesPodsRoot>(getPodsString);
            // A null root, or a root without Items, falls through to return null with nothing
            // stored.
            if (podsRoot?.Items != null)
            {
                // Pods and volumes go into separate lists, and volume records refer back to their
                // pod only by pod name, node name and cluster.
                var finalPodsContainerList = new List<KubernetesPodAndContainers>();
                var volumesList = new List<KubernetesVolume>();

                // Skipped pods add no containers or volumes and trigger no stats fetch, because
                // the continue comes before all three.
                foreach (var sourcePod in podsRoot.Items)
                {
                    // the pod has already been collected, ignoring it
                    if (_info.KubernetesInformation.PodsAndContainers.Any(pod => pod.UID.Equals(sourcePod.Metadata?.Uid,
                        StringComparison.OrdinalIgnoreCase)))
                    {
                        Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + sourcePod.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - starting to build Pod " + sourcePod.Metadata?.Name);

                    // Four condition flags are read by type name from the status conditions;
                    // Volumes keeps the raw spec volume objects on the pod, next to the separate
                    // volume records built below.
                    var newPod = new KubernetesPodAndContainers
                    {
                        PodName = sourcePod.Metadata?.Name,
                        UID = sourcePod.Metadata?.Uid,
                        Cluster = clusterIp,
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

                        IsInitialized = KubernetesHelpers.GetConditionStatus(sourcePod.Status?.Conditions, "Initialized"),
                        IsReady = KubernetesHelpers.GetConditionStatus(sourcePod.Status?.Conditions, "Ready"),
                        AreContainersReady = KubernetesHelpers.GetConditionStatus(sourcePod.Status?.Conditions, "ContainersReady"),
                        IsPodScheduled = KubernetesHelpers.GetConditionStatus(sourcePod.Status?.Conditions, "PodScheduled"),

                        Volumes = sourcePod.Spec?.Volumes,
                        Containers = new List<KubernetesContainer>()
                    };


                    // Containers copy pod name, node name and host name from newPod, so they
                    // always match the pod record.
                    if (sourcePod.Spec?.Containers != null)
                    {
                        foreach (var container in sourcePod.Spec.Containers)
                        {
                            // The CPU limit is parsed to an integer by the helper while the CPU
                            // request stays a raw string; the memory limit and request are
                            // converted with Megabytes and Byte passed as the units.
                            var newContainer = new KubernetesContainer
                            {
                                // From container specs
                                ContainerName = container.Name,
                                PodName = newPod.PodName,
                                NodeName = newPod.NodeName,
                                HostName = newPod.HostName,
                                Cluster = clusterIp,

                                Image = container.Image,
                                ImagePullPolicy = container.ImagePullPolicy,
                                CpuLimit = KubernetesHelpers.GetIntFromString(container.Resources?.Limits?.Cpu),
                                CpuRequests = container.Resources?.Requests?.Cpu,
                                MemoryLimitBytes = KubernetesHelpers.GetSizeValueFromString(container.Resources?.Limits?.Memory, StorageSizeUnit.MB, StorageSizeUnit.B),
                                MemoryRequestsBytes = KubernetesHelpers.GetSizeValueFromString(container.Resources?.Requests?.Memory, StorageSizeUnit.MB, StorageSizeUnit.B)

                            };

                            newPod.Containers.Add(newContainer);
                        }
                    }

                    // Stats are fetched only when the node name differs from the last pod that was
                    // processed; pods on nodes A, A, B, A give three fetches (A, B, then A again),
                    // since only the last node is remembered.
                    if (currentNodeName != newPod?.NodeName)
                    {
                        currentNodeName = newPod.NodeName;

                        // The raw API path reaches the stats summary of this one node through the
                        // node proxy, and the volume helpers receive it together with the pod
                        // name.
                        var nodeStatsCommand = CommandFactory.CreateElevatedCommand($"kubectl get --raw \"/api/v1/nodes/{newPod?.NodeName}/proxy/stats/summary\"",
                            SshCommandOptions.None, 30);

                        var nodeStatsJsonString = await Connector.ExecuteCommand(nodeStatsCommand, progress, cancellationToken, true);
                        // A blank reply sets nodeStats to null while currentNodeName is already
                        // updated, so later pods on the same node reuse that null instead of
                        // fetching again.
                        nodeStats = string.IsNullOrWhiteSpace(nodeStatsJsonString) ? null : JsonConvert.DeserializeObject<KubernetesNodeStatsRoot>(nodeStatsJsonString);
                    }

                    // Every spec volume gets a record whatever its type, and a null entry still
                    // yields a record with null name and type because of the null-conditional
                    // reads.
                    if (sourcePod.Spec?.Volumes != null)
                    {
                        foreach (var sourceVolumes in sourcePod.Spec.Volumes)
                        {
                            // Total capacity also uses the persistent volume list, while available
                            // and used capacity come from node stats alone.
                            var newVolume = new KubernetesVolume
                            {
                                VolumeName = sourceVolumes?.Name,
                                PodName = sourcePod.Metadata?.Name,
                                NodeName = sourcePod.Spec?.NodeName,
                                Cluster = clusterIp,
                                VolumeType = sourceVolumes?.VolumeType,

                                TotalCapacityBytes = KubernetesHelpers.GetVolumesTotalCapacityBytes(sourceVolumes, nodeStats, persistentVolumes, sourcePod.Metadata?.Name),
                                AvailableCapacityBytes = KubernetesHelpers.GetVolumesAvailableCapacityBytes(sourceVolumes, nodeStats, sourcePod.Metadata?.Name),
                                UsedCapacityBytes = KubernetesHelpers.GetVolumesUsedCapacityBytes(sourceVolumes, nodeStats, sourcePod.Metadata?.Name)
                            };

                            volumesList.Add(newVolume);
                        }
                    }

                    // The pod is added after its containers and volumes are built, so the list
                    // keeps kubectl's order, minus the skipped pods.
                    finalPodsContainerList.Add(newPod);
                }

                // Both stored lists are replaced, so they hold the earlier pods and volumes followed
                // by those built in this call.
                finalPodsContainerList.InsertRange(0, _info.KubernetesInformation.PodsAndContainers);
                volumesList.InsertRange(0, _info.KubernetesInformation.Volumes ?? Enumerable.Empty<KubernetesVolume>());
                _info.KubernetesInformation.PodsAndContainers = finalPodsContainerList;
                _info.KubernetesInformation.Volumes = volumesList;

                Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting Pods, Containers and Volumes information for host " + _config.Host + "...");

                // The same list instance that was stored is returned, so changes the caller makes
                // to it show up in _info.
                return finalPodsContainerList;
            }
            // This is reached when the pods root or its Items is null, and nothing is stored.
            return null;
        }
        #endregion
        #endregion
    }
}
