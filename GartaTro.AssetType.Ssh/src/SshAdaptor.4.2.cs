/*
 * Collects five kinds of Kubernetes resources (storage classes, volume snapshot contents, volume
 * snapshots, replica sets and stateful sets) by running kubectl through the SSH Connector and
 * mapping its JSON output into domain records. Every method takes the same path: run one command,
 * ignore blank output, deserialize with Newtonsoft into a root type, then turn each item into a
 * record tagged with the given cluster address. An item is skipped when its Uid, compared
 * case-insensitively, is already in the matching list on _info.KubernetesInformation. Each method
 * then replaces that stored list with the earlier records followed by the new ones. Repeated calls
 * therefore add to the stored lists without adding items that were already stored. The methods
 * share _info and the Connector, and read _config.Host only for log messages.
 */
using GartaTro.AssetType.Ssh.Configuration;
using Newtonsoft.Json;
using GartaTro.AssetType.Ssh.Contracts;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.Enums;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Telemetry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh
{
    /// <summary>
    /// AssetAdapter for the collector SSH.
    /// </summary>
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Builds storage class records from the cluster-wide kubectl listing and merges them into
        /// _info.KubernetesInformation.StorageClasses. clusterIp is only copied onto each record;
        /// the log lines name _config.Host instead.
        /// </summary>
        private async Task RunKubernetesStorageClassesCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - START Collecting StorageClasses information for host {_config.Host}...");

            List<DataModel.Kubernetes.DomainModels.KubernetesStorageClass> storageClasses = new List<DataModel.Kubernetes.DomainModels.KubernetesStorageClass>();

            // SshExecOptions.Optional and the trailing uint are passed to the Connector the same
            // way by all five methods. Whatever text comes back is handed to the JSON parser as a
            // whole.
            var result = await Connector.ExecuteCommand($"kubectl get storageclasses -o json", progress, cancellationToken, SshExecOptions.Optional, 30u);

            // Empty or whitespace-only output skips parsing entirely. The stored list is still
            // rebuilt below, so it keeps its earlier records and gains nothing.
            if (!String.IsNullOrWhiteSpace(result))
            {
                // Output that is not valid JSON for this root type raises a Newtonsoft exception,
                // which this method does not catch. The exception reaches the caller before the
                // stored list is replaced. A literal JSON null yields a null root, which the next
                // check skips.
                var storageClassesRoot = Newtonsoft.Json.JsonConvert.DeserializeObject<GartaTro.AssetType.Ssh.DataModel.Kubernetes.StorageClasses.KubernetesStorageClassesRoot>(result);
                if (storageClassesRoot != null)
                {
                    foreach (var sourceStorageClass in storageClassesRoot.Items)
                    {
                        // The check runs against the stored list as it was when the call began,
                        // not against classes built earlier in this loop. Two items with the same
                        // Uid in one output are both added. An item with no metadata passes a null
                        // Uid, which matches no stored record, so it is always built.
                        if (_info.KubernetesInformation.StorageClasses.Any(x => x.Uid.Equals(sourceStorageClass.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                        {
                           Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - detected this item {sourceStorageClass.Metadata?.Uid} was already scanned ... skipping ");
                            continue;
                        }

                        Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - starting to build StorageClass: {sourceStorageClass.Metadata?.Name} ...");

                        var storageClass = new DataModel.Kubernetes.DomainModels.KubernetesStorageClass();
                        // Every field is read through null-conditional access. A missing metadata
                        // or parameters block leaves the matching fields null instead of failing
                        // the item.
                        storageClass.StorageClassName = sourceStorageClass.Metadata?.Name;
                        storageClass.Uid = sourceStorageClass.Metadata?.Uid;
                        storageClass.Cluster = clusterIp;
                        storageClass.FilesystemType = sourceStorageClass.Parameters?.FsType;
                        // ArrayID comes from the storage class parameters map. Storage classes
                        // whose provisioner sets no such parameter end up with a null ArrayId.
                        storageClass.ArrayId = sourceStorageClass.Parameters?.ArrayID;
                        storageClass.AllowVolumeExpansion = sourceStorageClass.AllowVolumeExpansion;
                        storageClass.Provisioner = sourceStorageClass.Provisioner;
                        storageClass.ReclaimPolicy = sourceStorageClass.ReclaimPolicy;
                        storageClass.VolumeBindingMode = sourceStorageClass.VolumeBindingMode;
                        storageClass.CreationTimestamp = sourceStorageClass.Metadata?.CreationTimestamp;

                        storageClasses.Add(storageClass);
                    }
                }
            }

            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - END Collecting StorageClasses information for host {_config.Host}...");

            // Assigned only after the loop, so the duplicate check above compares against the list
            // as it stood when this call began. The new list keeps the earlier records followed by
            // the classes built in this run. If the command returns nothing, the earlier records are kept.
            storageClasses.InsertRange(0, _info.KubernetesInformation.StorageClasses ?? Enumerable.Empty<DataModel.Kubernetes.DomainModels.KubernetesStorageClass>());
            _info.KubernetesInformation.StorageClasses = storageClasses;
        }

        /// <summary>
        /// Builds volume snapshot content records and merges them into
        /// _info.KubernetesInformation.VolumeSnapshotContents. It follows the same run, parse,
        /// skip-known-Uid, build and merge path as the storage class method.
        /// </summary>
        private async Task RunKubernetesVolumeSnapshotsContentCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - START Collecting VolumeSnapshotContents information for host {_config.Host}...");

            List<DataModel.Kubernetes.DomainModels.KubernetesVolumeSnapshotContent> volumeSnapshotContents = new List<DataModel.Kubernetes.DomainModels.KubernetesVolumeSnapshotContent>();

            // Output is parsed as returned, without the jq step used for replica sets and stateful
            // sets.
            var result = await Connector.ExecuteCommand($"kubectl get VolumeSnapshotContents -o json --all-namespaces", progress, cancellationToken, SshExecOptions.Optional, 30u);

            if (!String.IsNullOrWhiteSpace(result))
            {
                var volumeSnapshotContentsRoot = Newtonsoft.Json.JsonConvert.DeserializeObject<GartaTro.AssetType.Ssh.DataModel.Kubernetes.VolumeSnapshotsContent.KubernetesVolumeSnapshotsContentRoot>(result);
                if (volumeSnapshotContentsRoot != null)
                {
                    foreach (var sourceVolumeSnapshotContent in volumeSnapshotContentsRoot.Items)
                    {
                        // Like the other methods, this compares only against contents stored
                        // before this call. The stored list must be non-null once the output has
                        // items, because Any is called on it directly.
                        if (_info.KubernetesInformation.VolumeSnapshotContents.Any(x => x.Uid.Equals(sourceVolumeSnapshotContent.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                        {
                           Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - detected this item {sourceVolumeSnapshotContent.Metadata?.Uid} was already scanned ... skipping ");
                            continue;
                        }

                        Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - starting to build VolumeSnapshotContent: {sourceVolumeSnapshotContent.Metadata?.Name} ...");

                        var volumeSnapshotContent = new DataModel.Kubernetes.DomainModels.KubernetesVolumeSnapshotContent();
                        volumeSnapshotContent.VolumeSnapshotContentName = sourceVolumeSnapshotContent.Metadata?.Name;
                        volumeSnapshotContent.Uid = sourceVolumeSnapshotContent.Metadata?.Uid;
                        volumeSnapshotContent.Cluster = clusterIp;
                        // The reference to the bound VolumeSnapshot is split into a name and a
                        // namespace. Either one is null when the spec or the reference is absent.
                        volumeSnapshotContent.RefVolumeSnapshotName = sourceVolumeSnapshotContent.Spec?.VolumeSnapshotRef?.Name;
                        volumeSnapshotContent.RefVolumeSnapshotNameSpace = sourceVolumeSnapshotContent.Spec?.VolumeSnapshotRef?.Namespace;
                        volumeSnapshotContent.VolumeSnapshotClassName = sourceVolumeSnapshotContent.Spec?.VolumeSnapshotClassName;
                        volumeSnapshotContent.Driver = sourceVolumeSnapshotContent.Spec?.Driver;
                        // Only the VolumeHandle of the source is copied. A content whose source
                        // carries no volume handle gets null here.
                        volumeSnapshotContent.VolumeSnapshotContentSource = sourceVolumeSnapshotContent.Spec?.Source?.VolumeHandle;
                        // A missing status or readiness flag is recorded as not ready rather than
                        // unknown.
                        volumeSnapshotContent.ReadyToUse = sourceVolumeSnapshotContent.Status?.ReadyToUse ?? false;
                        volumeSnapshotContent.DeletionPolicy = sourceVolumeSnapshotContent.Spec?.DeletionPolicy;
                        // An absent grace period becomes 0, so a stored 0 cannot be told apart
                        // from no value in the output.
                        volumeSnapshotContent.DeletionGracePeriodSeconds = sourceVolumeSnapshotContent.Metadata?.DeletionGracePeriodSeconds ?? 0;
                        volumeSnapshotContent.SnapshotHandle = sourceVolumeSnapshotContent.Status?.SnapshotHandle;
                        volumeSnapshotContent.CreationTime = sourceVolumeSnapshotContent.Metadata?.CreationTimestamp;
                        // On a snapshot content the restore size arrives already numeric and is
                        // stored as is, with 0 when absent. The VolumeSnapshot method instead
                        // converts a size string.
                        volumeSnapshotContent.RestoreSizeBytes = sourceVolumeSnapshotContent.Status?.RestoreSize ?? 0d;

                        volumeSnapshotContents.Add(volumeSnapshotContent);
                    }
                }
            }

            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - END Collecting VolumeSnapshotContents information for host {_config.Host}...");

            // Replaces the stored list with the earlier contents followed by this run's, so the
            // check at the top of the loop saw only earlier contents.
            volumeSnapshotContents.InsertRange(0, _info.KubernetesInformation.VolumeSnapshotContents);
            _info.KubernetesInformation.VolumeSnapshotContents = volumeSnapshotContents;
        }
        
        /// <summary>
        /// Builds namespaced volume snapshot records from every namespace and merges them into
        /// _info.KubernetesInformation.VolumeSnapshots. Records are matched on Uid, in the same way
        /// as in the other methods.
        /// </summary>
        private async Task RunKubernetesVolumeSnapshotsCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - START Collecting VolumeSnapshots information for host {_config.Host}...");

            List<DataModel.Kubernetes.KubernetesVolumeSnapshot> volumeSnapshots = new List<DataModel.Kubernetes.KubernetesVolumeSnapshot>();
            
            var result = await Connector.ExecuteCommand($"kubectl get VolumeSnapshots -o json --all-namespaces", progress, cancellationToken, SshExecOptions.Optional, 30u);

            if (!String.IsNullOrWhiteSpace(result))
            {
                var volumeSnapshotsRoot = Newtonsoft.Json.JsonConvert.DeserializeObject<GartaTro.AssetType.Ssh.DataModel.Kubernetes.VolumeSnapshots.KubernetesVolumeSnapshotsRoot>(result);
                if (volumeSnapshotsRoot != null)
                {
                    foreach (var sourceVolumeSnapshot in volumeSnapshotsRoot.Items)
                    {
                        // Skipped items keep their earlier stored record unchanged, even if the
                        // cluster now reports different values for them.
                        if (_info.KubernetesInformation.VolumeSnapshots.Any(x => x.Uid.Equals(sourceVolumeSnapshot.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - detected this item {sourceVolumeSnapshot.Metadata?.Uid} was already scanned ... skipping ");
                            continue;
                        }

                        Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - starting to build VolumeSnapshot: {sourceVolumeSnapshot.Metadata?.Name} ...");

                        var volumeSnapshot = new DataModel.Kubernetes.KubernetesVolumeSnapshot();
                        volumeSnapshot.VolumeSnapshotName = sourceVolumeSnapshot.Metadata?.Name;
                        volumeSnapshot.Uid = sourceVolumeSnapshot.Metadata?.Uid;
                        volumeSnapshot.Cluster = clusterIp;
                        volumeSnapshot.NameSpace = sourceVolumeSnapshot.Metadata?.Namespace;
                        // The snapshot source is recorded only as a PersistentVolumeClaim name. A
                        // snapshot taken from a pre-existing content has no claim name, so this
                        // stays null.
                        volumeSnapshot.VolumeSnapshotSource = sourceVolumeSnapshot.Spec?.Source?.PersistentVolumeClaimName;
                        volumeSnapshot.ClassName = sourceVolumeSnapshot.Spec?.VolumeSnapshotClassName;
                        // Links this snapshot to a record built by
                        // RunKubernetesVolumeSnapshotsContentCommands through the content name.
                        // The link is by name only; no object reference is kept.
                        volumeSnapshot.BoundVolumeSnapshotContentName = sourceVolumeSnapshot.Status?.BoundVolumeSnapshotContentName;
                        // Status reports the restore size as a string. It is handed to
                        // KubernetesHelpers.GetSizeValueFromString together with
                        // StorageSizeUnit.GB and StorageSizeUnit.Byte, and the helper's return
                        // value is stored in RestoreSizeBytes.
                        volumeSnapshot.RestoreSizeBytes = KubernetesHelpers.GetSizeValueFromString(sourceVolumeSnapshot.Status?.RestoreSize, StorageSizeUnit.GB, StorageSizeUnit.Byte);
                        volumeSnapshot.ReadyToUse = sourceVolumeSnapshot.Status?.ReadyToUse ?? false;
                        volumeSnapshot.CreationTimestamp = sourceVolumeSnapshot.Metadata?.CreationTimestamp;
                        volumeSnapshots.Add(volumeSnapshot);
                    }
                }
            }

            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - END Collecting VolumeSnapshots information for host {_config.Host}...");

            // Replaces the stored list with the earlier snapshots followed by this run's.
            volumeSnapshots.InsertRange(0, _info.KubernetesInformation.VolumeSnapshots);
            _info.KubernetesInformation.VolumeSnapshots = volumeSnapshots;
        }

        /// <summary>
        /// Builds replica set records from every namespace and merges them into
        /// _info.KubernetesInformation.ReplicaSets. Records are matched on their UID property.
        /// </summary>
        private async Task RunKubernetesReplicaSetCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - START Collecting ReplicaSets information for host {_config.Host}...");

            List<DataModel.Kubernetes.DomainModels.KubernetesReplicaSet> replicaSets = new List<DataModel.Kubernetes.DomainModels.KubernetesReplicaSet>();

            // The kubectl JSON is piped through jq -c before it is returned. The remote host
            // therefore needs jq for this command to produce parseable output.
            var result = await Connector.ExecuteCommand($"kubectl get ReplicaSets --all-namespaces -o json |jq -c", progress, cancellationToken, SshExecOptions.Optional, 30u);

            if (!String.IsNullOrWhiteSpace(result))
            {
                var replicaSetsRoot = Newtonsoft.Json.JsonConvert.DeserializeObject<GartaTro.AssetType.Ssh.DataModel.Kubernetes.ReplicaSets.KubernetesReplicaSetsRoot>(result);
                if (replicaSetsRoot != null)
                {
                    foreach (var sourceSet in replicaSetsRoot.Items)
                    {
                        // The domain record names its identifier UID, while the source metadata
                        // uses Uid. The match is still ordinal and ignores case, as in the other
                        // methods.
                        if (_info.KubernetesInformation.ReplicaSets.Any(x => x.UID.Equals(sourceSet.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - detected this item {sourceSet.Metadata?.Uid} was already scanned ... skipping ");
                            continue;
                        }

                        Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - starting to build ReplicaSet {sourceSet.Metadata?.Name}");

                        var replicaSet = new DataModel.Kubernetes.DomainModels.KubernetesReplicaSet();
                        replicaSet.ReplicaSetName = sourceSet.Metadata?.Name;
                        replicaSet.UID = sourceSet.Metadata?.Uid;
                        replicaSet.Cluster = clusterIp;
                        replicaSet.NameSpace = sourceSet.Metadata?.Namespace;
                        // RestartPolicy and SchedulerName read the pod template's Spec without a
                        // null-conditional. The later template fields use ?. on Spec.
                        replicaSet.RestartPolicy = sourceSet.Spec?.Template?.Spec.RestartPolicy;
                        // Desired replicas come from spec, and the available, ready and fully
                        // labeled counts come from status. Each absent count is stored as 0.
                        replicaSet.NumberOfReplicas = sourceSet.Spec?.Replicas ?? 0;
                        replicaSet.AvailableReplicas = sourceSet.Status?.AvailableReplicas ?? 0;
                        replicaSet.ReadyReplicas = sourceSet.Status?.ReadyReplicas ?? 0;
                        replicaSet.FullyLabeledReplicas = sourceSet.Status?.FullyLabeledReplicas ?? 0;
                        replicaSet.SchedulerName = sourceSet.Spec?.Template?.Spec.SchedulerName;
                        replicaSet.TerminationGracePeriodSeconds = sourceSet.Spec?.Template?.Spec?.TerminationGracePeriodSeconds ?? 0;
                        replicaSet.DnsPolicy = sourceSet.Spec?.Template?.Spec?.DnsPolicy;
                        replicaSet.HostName = sourceSet.Spec?.Template?.Spec?.HostName;

                        replicaSets.Add(replicaSet);
                    }
                }
            }

            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - END Collecting ReplicaSets information for host {_config.Host}...");

            // Replaces the stored list with the earlier replica sets followed by this run's.
            replicaSets.InsertRange(0, _info.KubernetesInformation.ReplicaSets);
            _info.KubernetesInformation.ReplicaSets = replicaSets;
        }

        /// <summary>
        /// Builds stateful set records from every namespace and merges them into
        /// _info.KubernetesInformation.StatefulSets. It follows the same path as the replica set
        /// method and adds revision and update-strategy fields.
        /// </summary>
        private async Task RunKubernetesStatefulSetCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - START Collecting StatefulSets information for host {_config.Host}...");

            List<DataModel.Kubernetes.DomainModels.KubernetesStatefulSet> statefulSets = new List<DataModel.Kubernetes.DomainModels.KubernetesStatefulSet>();

            // Like the replica set command, this pipes through jq -c. The output must still be a
            // single JSON document with an items array matching KubernetesStatefulSetsRoot.
            var result = await Connector.ExecuteCommand($"kubectl get StatefulSet --all-namespaces -o json |jq -c", progress, cancellationToken, SshExecOptions.Optional, 30u);

            if (!String.IsNullOrWhiteSpace(result))
            {
                // NOTE: This command expectes 'jq' installed in Linux.
                var statefulSetsRoot = Newtonsoft.Json.JsonConvert.DeserializeObject<GartaTro.AssetType.Ssh.DataModel.Kubernetes.StatefulSets.KubernetesStatefulSetsRoot>(result);
                if (statefulSetsRoot != null)
                {
                    foreach (var sourceSet in statefulSetsRoot.Items)
                    {
                        // Stateful sets whose UID is already stored are skipped. Those records
                        // keep the replica counts and revisions from the earlier collection.
                        if (_info.KubernetesInformation.StatefulSets.Any(x => x.UID.Equals(sourceSet.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - detected this item {sourceSet.Metadata?.Uid} was already scanned ... skipping ");
                            continue;
                        }

                        Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - starting to build StatefulSet {sourceSet.Metadata?.Name}");

                        var statefulSet = new DataModel.Kubernetes.DomainModels.KubernetesStatefulSet();
                        statefulSet.StatefulSetName = sourceSet.Metadata?.Name;
                        statefulSet.UID = sourceSet.Metadata?.Uid;
                        statefulSet.Cluster = clusterIp;
                        statefulSet.NameSpace = sourceSet.Metadata?.Namespace;
                        statefulSet.PodManagementPolicy = sourceSet.Spec?.PodManagementPolicy;
                        statefulSet.NumberOfReplicas = sourceSet.Spec?.Replicas ?? 0;
                        // Each status count falls back to 0 when status or the field is absent.
                        // For example, a set whose status has not been populated yet records 0
                        // available and 0 ready replicas.
                        statefulSet.AvailableReplicas = sourceSet.Status?.AvailableReplicas ?? 0;
                        statefulSet.ReadyReplicas = sourceSet.Status?.ReadyReplicas ?? 0;
                        statefulSet.UpdatedReplicas = sourceSet.Status?.UpdatedReplicas ?? 0;
                        statefulSet.CollisionCount = sourceSet.Status?.CollisionCount ?? 0;
                        statefulSet.CurrentRevision = sourceSet.Status?.CurrentRevision;
                        // The status field UpdateRevision is stored under UpdatedRevision. Both
                        // revisions stay null when status is missing.
                        statefulSet.UpdatedRevision = sourceSet.Status?.UpdateRevision;
                        // Only the strategy type is kept. Other update strategy settings from the
                        // spec are not copied onto the record.
                        statefulSet.UpdateStategy = sourceSet.Spec?.UpdateStrategy?.Type;
                        statefulSet.SchedulerName = sourceSet.Spec?.Template?.Spec.SchedulerName;
                        statefulSet.TerminationGracePeriodSeconds = sourceSet.Spec?.Template?.Spec?.TerminationGracePeriodSeconds ?? 0;
                        statefulSet.DnsPolicy = sourceSet.Spec?.Template?.Spec?.DnsPolicy;
                        // The host name comes from the pod template spec, so it is null unless the
                        // template sets one explicitly.
                        statefulSet.HostName = sourceSet.Spec?.Template?.Spec?.HostName;

                        statefulSets.Add(statefulSet);
                    }
                }
            }

            Trace.Log(LogLevel.Trace, $"SshAdapter.Kubernetes - END Collecting StatefulSets information for host {_config.Host}...");

            // Replaces the stored list with the earlier stateful sets followed by this run's.
            statefulSets.InsertRange(0, _info.KubernetesInformation.StatefulSets);
            // Like the other four methods, this assignment happens after the END trace line. A
            // caller that reads _info.KubernetesInformation sees the new stateful sets only after
            // the awaited task completes.
            _info.KubernetesInformation.StatefulSets = statefulSets;
        }
    }
}
