/*
 * Collects ReplicaSets, CSI drivers, persistent volumes, volume attachments and persistent volume
 * claims from a Kubernetes API. Each method issues a GET through _connector, checks the response
 * with CheckGetAsyncOutput, and deserializes it with Newtonsoft into a root model. The ReplicaSet,
 * CSI driver, attachment and claim collectors map each item into a domain object, skip UIDs
 * already held in the shared _inventory, and append the new batch to the matching inventory list
 * in one step. The CSI driver collector reads _inventory.StorageClasses, and the claim collector
 * reads a pod list supplied by the caller, so both depend on data gathered earlier. The persistent
 * volume method returns its parsed root to the caller and does not touch the inventory.
 */
using AutoMapper;
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.CsiDrivers;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.CsiStorageCapacity;
using GartaTro.AssetType.Kubernetes.DataModel.Helpers;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.NodeVolumeAttachments;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumeClaims;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.ReplicaSets;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using YamlDotNet.Serialization;

namespace GartaTro.AssetType.Kubernetes.Helpers
{
    public partial class KubernetesTarget
    {
        /// <summary>
        /// Builds ReplicaSet records from apis/apps/v1/replicasets and adds them to
        /// _inventory.ReplicaSets. The cluster argument is copied onto every record, because the
        /// API response does not carry it.
        /// </summary>
        private async Task GetKubernetesReplicaSetsAsync(string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _trace.Log(LogLevel.Info, "KubernetesAdapter - START Collecting ReplicaSets information for host " + _config.ServerAddress + "...");

            List<KubernetesReplicaSet> sets = new List<KubernetesReplicaSet>();

            // The path is relative; _connector resolves it against the configured server. The same
            // progress reporter and cancellation token are passed through to the request.
            JObject replicasetsOutput = await _connector.GetAsync("apis/apps/v1/replicasets", progress, cancellationToken);

            // When the response is rejected, the method returns before the END log and before the
            // inventory is touched.
            if (!CheckGetAsyncOutput(replicasetsOutput, "apis/apps/v1/replicasets"))
            {
                //Nothing else to do
                return;
            }

            // Errors raised while deserializing are passed to OnJsonDeserializeError through the
            // settings' Error callback. The same settings pattern is used by every parse in this
            // file.
            KubernetesReplicaSetsRoot json = JsonConvert.DeserializeObject<KubernetesReplicaSetsRoot>(replicasetsOutput.ToString(), new JsonSerializerSettings { Error = (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) => OnJsonDeserializeError(sender, args) });

            if (json != null)
            {
                foreach (var sourceSet in json.Items)
                {
                    // Cancellation is checked once per item. If it fires, the exception leaves the
                    // method before the append at the end, so items built so far in this call are
                    // dropped.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Duplicates are detected only against records already in the inventory,
                    // compared by UID without regard to case. Two items with the same UID in one
                    // response both reach the local list, because that list is not searched.
                    if (_inventory.ReplicaSets.Any(x => x.UID.Equals(sourceSet.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + sourceSet.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }
                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - starting to build ReplicaSet " + sourceSet.Metadata?.Name);
                    // Missing numeric fields fall back to 0 through ?? 0. For example, a
                    // ReplicaSet whose status has no readyReplicas gets ReadyReplicas = 0, while
                    // missing text fields stay null.
                    var newSet = new KubernetesReplicaSet
                    {
                        ReplicaSetName = sourceSet.Metadata?.Name,
                        UID = sourceSet.Metadata?.Uid,
                        Cluster = cluster,
                        NameSpace = sourceSet.Metadata?.Namespace,
                        NumberOfReplicas = sourceSet.Spec?.Replicas ?? 0,
                        AvailableReplicas = sourceSet.Status?.AvailableReplicas ?? 0,
                        ReadyReplicas = sourceSet.Status?.ReadyReplicas ?? 0,
                        FullyLabeledReplicas = sourceSet.Status?.FullyLabeledReplicas ?? 0,
                        RestartPolicy = sourceSet.Spec?.Template?.Spec.RestartPolicy,
                        SchedulerName = sourceSet.Spec?.Template?.Spec.SchedulerName,
                        TerminationGracePeriodSeconds = sourceSet.Spec?.Template?.Spec?.TerminationGracePeriodSeconds ?? 0,
                        DnsPolicy = sourceSet.Spec?.Template?.Spec?.DnsPolicy,
                        HostName = sourceSet.Spec?.Template?.Spec?.HostName,
                    };

                    sets.Add(newSet);
                }
            }

            _trace.Log(LogLevel.Info, "KubernetesAdapter - END Collecting ReplicaSets information for host " + _config.ServerAddress + "...");

            // The new items are appended only after the loop finishes. An unusable response
            // returns earlier and leaves the current list untouched.
            _inventory.ReplicaSets = _inventory.ReplicaSets.Concat(sets).ToList();
        }

        /// <summary>
        /// Builds CSI driver records and, for drivers that report storage capacity, fills in
        /// capacity figures from the csistoragecapacities response. Matching goes through storage
        /// classes already held in the inventory.
        /// </summary>
        private async Task GetKubernetesCsiDriversAsync(string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _trace.Log(LogLevel.Info, "KubernetesAdapter - START Collecting CSI Driver information for host " + _config.ServerAddress + "...");

            List<KubernetesCsiDriver> csiDrivers = new List<KubernetesCsiDriver>();

            JObject csiDriversOutput = await _connector.GetAsync("apis/storage.k8s.io/v1/csidrivers", progress, cancellationToken);

            // Both responses are fetched before either is checked, so the capacity request is made
            // even when no driver ends up using it.
            JObject csiStorageCapacityOutput = await _connector.GetAsync("apis/storage.k8s.io/v1/csistoragecapacities", progress, cancellationToken);


            // Only the driver response goes through CheckGetAsyncOutput. The capacity response is
            // instead tested for a null or blank string further down, just before it is parsed.
            if (!CheckGetAsyncOutput(csiDriversOutput, "apis/storage.k8s.io/v1/csidrivers"))
            {
                //Nothing else to do
                return;
            }

            // The try covers parsing, mapping and the append. Any exception, including the
            // cancellation raised inside the loop, is caught below, logged as an error, and leaves
            // the inventory without this batch.
            try
            {
                KubernetesCsiDriversRoot json = JsonConvert.DeserializeObject<KubernetesCsiDriversRoot>(csiDriversOutput.ToString(), new JsonSerializerSettings { Error = (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) => OnJsonDeserializeError(sender, args) });

                if (json != null && json.Items != null)
                {
                    foreach (var sourceCsiDriver in json.Items)
                    {


                        cancellationToken.ThrowIfCancellationRequested();


                        // Same rule as the other collectors: a driver whose UID is already in
                        // _inventory.CsiDrivers, ignoring case, is skipped.
                        if (_inventory.CsiDrivers.Any(x => x.Uid.Equals(sourceCsiDriver.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                        {
                            _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + sourceCsiDriver.Metadata?.Uid + " was already scanned ... skipping ");
                            continue;
                        }

                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - Starting to build KubernetesCsiDriver for " + sourceCsiDriver.Metadata?.Name + " ...");

                        // Defaults for the Spec fields: AttachRequired and StorageCapacity become
                        // false when absent.
                        var newCsiDriver = new KubernetesCsiDriver
                        {
                            CsiDriverName = sourceCsiDriver.Metadata?.Name,
                            Uid = sourceCsiDriver.Metadata?.Uid,
                            Cluster = cluster,
                            AttachRequired = sourceCsiDriver.Spec?.AttachRequired ?? false,
                            FSGroupPolicy = sourceCsiDriver.Spec?.FsGroupPolicy,
                            VolumeLifecycleModes = string.Join(", ", sourceCsiDriver.Spec?.VolumeLifecycleModes),
                            StorageCapacity = sourceCsiDriver.Spec?.StorageCapacity ?? false,
                        };

                        // Capacity lookup runs only for drivers whose spec sets storageCapacity to
                        // true. Other drivers keep the capacity fields at their defaults.
                        if (newCsiDriver.StorageCapacity)
                        {
                            if (!string.IsNullOrWhiteSpace(csiStorageCapacityOutput?.ToString()))
                            {
                                // The capacity response is deserialized again for each driver that
                                // reaches this point, not once per call.
                                KubernetesCsiStorageCapacityRoot json2 = JsonConvert.DeserializeObject<KubernetesCsiStorageCapacityRoot>(csiStorageCapacityOutput.ToString(), new JsonSerializerSettings { Error = (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) => OnJsonDeserializeError(sender, args) });

                                if (json2 != null && json2.Items != null)
                                {
                                    foreach (var cap in json2.Items)
                                    {
                                        // A capacity entry is linked to a driver through its
                                        // storage class: the entry names the class, and a class
                                        // collected earlier names the driver as its provisioner.
                                        // If several entries match, the later ones overwrite the
                                        // values set by earlier ones.
                                        if (_inventory.StorageClasses.Any(s => s.StorageClassName == cap?.Spec?.StorageClassName && s.Provisioner == sourceCsiDriver?.Metadata?.Name))
                                        {
                                            // Both sizes are converted from Kubernetes quantity
                                            // strings by KubernetesHelpers.GetSizeValueFromString
                                            // with its default unit. The claim collector passes an
                                            // explicit unit instead.
                                            newCsiDriver.CapacityBytes = KubernetesHelpers.GetSizeValueFromString(cap?.Spec?.Capacity);
                                            newCsiDriver.MaxVolumeSizeBytes = KubernetesHelpers.GetSizeValueFromString(cap?.Spec?.MaximumVolumeSize);
                                            newCsiDriver.StorageClassName = cap?.Spec?.StorageClassName;
                                        }
                                    }
                                }

                            }
                        }
                        csiDrivers.Add(newCsiDriver);
                    }

                    _trace.Log(LogLevel.Info, "KubernetesAdapter - END Collecting CSI Driver information for host " + _config.ServerAddress + "...");
                    // The drivers are appended only when the response carried an item
                    // list. A null list leaves both the inventory and the END log untouched.
                    _inventory.CsiDrivers = _inventory.CsiDrivers.Concat(csiDrivers).ToList();
                }
            }
            catch (Exception e)
            {
                // The full exception, including its stack trace, is written with the server
                // address so the failing host can be identified.
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the CSI Driver data for host {_config.ServerAddress}...Exception: {e}");
            }

        }
        /// <summary>
        /// Fetches api/v1/persistentvolumes and returns the parsed root to the caller instead of
        /// storing it. The result is null when the response check fails or parsing throws, so
        /// callers must handle null.
        /// </summary>
        private async Task<KubernetesPersistentVolumesRoot> KubernetesPersistentVolumesAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _trace.Log(LogLevel.Info, "KubernetesAdapter - START Collecting PersistentVolumes data for host " + _config.ServerAddress + "...");

            JObject persistentVolumesOutput = await _connector.GetAsync("api/v1/persistentvolumes", progress, cancellationToken);

            if (!CheckGetAsyncOutput(persistentVolumesOutput, "api/v1/persistentvolumes"))
            {
                //Nothing else to do
                return null;
            }
            // Only the deserialization is guarded. A failure there is logged and falls through to
            // the final return null.
            try
            {
                KubernetesPersistentVolumesRoot json = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(persistentVolumesOutput.ToString(), new JsonSerializerSettings { Error = (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) => OnJsonDeserializeError(sender, args) });

                if (json != null)
                {
                    // The END message is logged only when deserialization produced an object. A
                    // null result returns without it.
                    _trace.Log(LogLevel.Info, "KubernetesAdapter - END Collecting PersistentVolumes data for host " + _config.ServerAddress + "...");
                }

                return json;
            }
            catch (Exception e)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for host {_config.ServerAddress}...Exception: {e}");
            }

            return null;
        }


        /// <summary>
        /// Builds volume attachment records from apis/storage.k8s.io/v1/volumeattachments and
        /// appends them to _inventory.NodeVolumeAttachments.
        /// </summary>
        private async Task GetKubernetesNodeVolumeAttachmentsAsync(string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _trace.Log(LogLevel.Info, "KubernetesAdapter - START Collecting node volume attachment information for host " + _config.ServerAddress + "...");

            List<KubernetesNodeVolumeAttachment> sets = new List<KubernetesNodeVolumeAttachment>();

            JObject nodeVolumeAttachmentsOutput = await _connector.GetAsync("apis/storage.k8s.io/v1/volumeattachments", progress, cancellationToken);

            if (!CheckGetAsyncOutput(nodeVolumeAttachmentsOutput, "apis/storage.k8s.io/v1/volumeattachments"))
            {
                //Nothing else to do
                return;
            }


            KubernetesNodeVolumeAttachmentsRoot json = JsonConvert.DeserializeObject<KubernetesNodeVolumeAttachmentsRoot>(nodeVolumeAttachmentsOutput.ToString(), new JsonSerializerSettings { Error = (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) => OnJsonDeserializeError(sender, args) });

            // A response without an item list skips both the END log and the append.
            if (json != null && json.Items != null)
            {
                foreach (var sourceNodeVolAttachment in json.Items)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // An attachment whose UID is already in the inventory, compared without regard
                    // to case, is skipped.
                    if (_inventory.NodeVolumeAttachments.Any(x => x.UID.Equals(sourceNodeVolAttachment.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + sourceNodeVolAttachment.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }
                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - Starting to build KubernetesNodeVolumeAttachment for " + sourceNodeVolAttachment.Metadata?.Name + " ...");

                    // Source holds the persistent volume name from the attachment's spec. The WWN,
                    // LUN, portal and target values are copied as strings from the status
                    // attachment metadata, and each stays null when its key is absent.
                    var newSet = new KubernetesNodeVolumeAttachment
                    {
                        VolumeAttachmentName = sourceNodeVolAttachment.Metadata?.Name,
                        UID = sourceNodeVolAttachment.Metadata?.Uid,
                        NodeName = sourceNodeVolAttachment.Spec?.NodeName,
                        Cluster = cluster,
                        IsAttached = sourceNodeVolAttachment.Status?.Attached ?? false,
                        Attacher = sourceNodeVolAttachment.Spec?.Attacher,
                        Source = sourceNodeVolAttachment.Spec?.Source?.PersistentVolumeName,
                        CreationTimeStamp = sourceNodeVolAttachment.Metadata?.CreationTimestamp,
                        DeletionTimeStamp = sourceNodeVolAttachment.Metadata?.DeletionTimestamp,
                        DeletionGracePeriodSeconds = sourceNodeVolAttachment.Metadata?.DeletionGracePeriodSeconds,
                        DeviceWwn = sourceNodeVolAttachment.Status?.AttachmentMetadata?.DEVICEWWN,
                        Fcwwpn0 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.FCWWPN0,
                        Fcwwpn1 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.FCWWPN1,
                        LunAddress = sourceNodeVolAttachment.Status?.AttachmentMetadata?.LUNADDRESS,
                        Portal0 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.PORTAL0,
                        Portal1 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.PORTAL1,
                        Target0 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.TARGET0,
                        Target1 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.TARGET1
                    };

                    sets.Add(newSet);
                }

                _trace.Log(LogLevel.Info, "KubernetesAdapter - END Collecting node volume attachment information for host " + _config.ServerAddress + "...");
                // As with the other collectors, the attachments are appended to the inventory in one
                // step, after every item has been built.
                _inventory.NodeVolumeAttachments = _inventory.NodeVolumeAttachments.Concat(sets).ToList();
            }
        }

        /// <summary>
        /// Builds claim records from api/v1/persistentvolumeclaims and links each claim to a pod
        /// from the supplied list. A null pods list leaves NodeName and PodName unset on every
        /// claim.
        /// </summary>
        private async Task GetKubernetesPersistentVolumeClaimsAsync(string cluster, List<KubernetesPodAndContainers> pods, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _trace.Log(LogLevel.Info, "KubernetesAdapter - START Collecting PersistentVolumeClaims information for host " + _config.ServerAddress + "...");

            List<KubernetesPersistentVolumeClaims> items = new List<KubernetesPersistentVolumeClaims>();

            // Same flow as the other collectors: fetch, check, then parse with the shared error
            // callback.
            JObject persistentVolumeClaimsOutput = await _connector.GetAsync("api/v1/persistentvolumeclaims", progress, cancellationToken);

            if (!CheckGetAsyncOutput(persistentVolumeClaimsOutput, "api/v1/persistentvolumeclaims"))
            {
                //Nothing else to do
                return;
            }

            KubernetesPersistentVolumeClaimsRoot json = JsonConvert.DeserializeObject<KubernetesPersistentVolumeClaimsRoot>(persistentVolumeClaimsOutput.ToString(), new JsonSerializerSettings { Error = (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) => OnJsonDeserializeError(sender, args) });

            if (json != null)
            {
                foreach (var source in json.Items)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // A claim whose UID is already in _inventory.PersistentVolumeClaims, ignoring
                    // case, is skipped.
                    if (_inventory.PersistentVolumeClaims.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + source.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - starting to build PersistentVolumeClaims: " + source.Metadata?.Name + " ...");
                    // CapacityBytes is converted from the status capacity string with Gibibyte
                    // passed as the unit argument.
                    var newClaim = new KubernetesPersistentVolumeClaims
                    {
                        PersistentVolumeClaimName = source.Metadata?.Name,
                        Cluster = cluster,
                        Uid = source.Metadata?.Uid,
                        NameSpace = source?.Metadata?.Namespace,
                        Phase = source.Status?.Phase,
                        CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source.Status?.Capacity?.Storage, StorageSizeUnit.Gibibyte),
                        VolumeMode = source.Spec?.VolumeMode,
                        VolumeName = source.Spec?.VolumeName,
                        StorageClassName = source.Spec?.StorageClassName,
                    };
                    // Only the first access mode is kept. For example, ["ReadWriteOnce",
                    // "ReadOnlyMany"] gives "ReadWriteOnce", and an empty list leaves AccessMode
                    // null.
                    if (source.Spec?.AccessModes != null)
                    {
                        string accessMode = source.Spec.AccessModes.FirstOrDefault();
                        newClaim.AccessMode = accessMode;
                    }

                    //Get Pod Name and node name given pvc name
                    if (pods != null)
                    {
                        // This check only lets the lookup below be skipped when no pod has
                        // volumes. The lookup applies the same per-pod volume filter itself.
                        if (pods.Any(x => x.Volumes != null))
                        {
                            // The claim is linked to the first pod in the claim's namespace that
                            // has a volume naming this claim, compared without regard to case. A
                            // volume with no claim compares as an empty string. When no pod
                            // matches, NodeName and PodName stay unset.
                            var claimPod = pods.FirstOrDefault(x => x.Volumes != null && string.Equals(x.NameSpace, newClaim.NameSpace, StringComparison.Ordinal) && x.Volumes.Any(y => (y.PersistentVolumeClaim?.ClaimName ?? string.Empty).Equals(newClaim.PersistentVolumeClaimName, StringComparison.OrdinalIgnoreCase)));
                            // A pod is recorded only when one was found. Otherwise NodeName and
                            // PodName keep their defaults.
                            if (claimPod != null)
                            {
                                newClaim.NodeName = claimPod.NodeName;
                                newClaim.PodName = claimPod.PodName;
                            }

                        }
                    }

                    items.Add(newClaim);
                }
            }

            // Unlike the attachment collector, the END message is logged even when deserialization
            // returned null. In that case an empty batch is appended below.
            _trace.Log(LogLevel.Info, "KubernetesAdapter - END Collecting PersistentVolumeClaims information for host " + _config.ServerAddress + "...");

            _inventory.PersistentVolumeClaims = _inventory.PersistentVolumeClaims.Concat(items).ToList();
        }
    }
}
