/*
 * Two collectors run the same elevated kubectl listing of every persistent volume over the shell
 * connection and parse its compact JSON with Newtonsoft.Json. Each keeps one kind of volume: those
 * with an iSCSI source, or those with a local source. For each volume kept, it builds a domain
 * record with the size in bytes, the claim and the mount details, stamps it with the cluster
 * address the caller passes, and sends a telemetry event. When the loop finishes, the new records
 * are appended to the matching list on _info.KubernetesInformation.
 */
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;

using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Ssh.Client;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods;
using GartaTro.Collector.Telemetry;

namespace GartaTro.AssetType.Ssh
{
    using System.Diagnostics.CodeAnalysis;


    public partial class SshAdaptor : AssetAdaptorBase

    {
        /// <summary>
        /// Runs the listing, keeps only items whose spec has an iSCSI section, and skips any uid
        /// already present in the stored iSCSI list. It then appends the records it built to the
        /// stored list. Empty or whitespace output does nothing at all, and the END trace is
        /// not written in that case.
        /// </summary>
        private async Task CollectIscsiDiskPersistentVolumesAsync(
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting IscsiDisk PV data for host {_config.Host}...");

            var iscsiDiskPersistentVolumes = new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesIscsiDiskPersistentVolume>();

            // The jq -c filter compacts the JSON onto one line, which matches the SingleLine
            // option, so the whole document arrives as a single string for deserialization.
            var iscsiPvJsonResult = await Connector.ExecuteCommand(
                CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None, 30),
                progress, cancellationToken);

            if (!string.IsNullOrWhiteSpace(iscsiPvJsonResult))
            {
                try
                {
                    // The result is null only for input such as a bare JSON null. In that case the
                    // stored list is left as it was.
                    var iscsiPVItemRoot = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(iscsiPvJsonResult);

                    if (iscsiPVItemRoot != null)
                    {
                        // Items with no spec or no iSCSI section are dropped here. A null Items
                        // collection would throw, and that exception is caught and logged below.
                        foreach (var iscsiStorageItem in iscsiPVItemRoot.Items.Where(item => item.Spec?.Iscsi != null))
                        {
                            // Uids are compared case-insensitively against the list stored before
                            // this call, not against volumes added during this loop. If the stored
                            // list is null, or an entry has a null Uid, an exception is thrown and
                            // the catch below handles it.
                            if (_info.KubernetesInformation.IscsiDiskPersistentVolumes.Any(
                                    volume => volume.Uid.Equals(iscsiStorageItem.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {iscsiStorageItem.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesIscsiDiskPersistentVolume for {iscsiStorageItem.Metadata?.Name} ...");

                            // Missing metadata, spec or claim fields become null through the
                            // null-conditional chains rather than throwing. Only the first listed
                            // access mode is recorded.
                            var iscsiDiskPersistenceVolume = new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesIscsiDiskPersistentVolume
                            {
                                PersistentVolumeName = iscsiStorageItem.Metadata?.Name,
                                CreationTime = iscsiStorageItem.Metadata?.CreationTimestamp,
                                Uid = iscsiStorageItem.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = iscsiStorageItem.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = iscsiStorageItem.Spec?.VolumeMode,
                                Phase = iscsiStorageItem.Status?.Phase,
                                CapacityBytes = GartaTro.AssetType.Ssh.Helpers.KubernetesHelpers.GetSizeValueFromString(iscsiStorageItem.Spec?.Capacity
                                    ?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B),
                                StorageClassName = iscsiStorageItem.Spec?.StorageClassName,
                                ReclaimPolicy = iscsiStorageItem.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = iscsiStorageItem.Spec?.ClaimRef?.Name,
                                PvcNameSpace = iscsiStorageItem.Spec?.ClaimRef?.Namespace,
                                PvcUid = iscsiStorageItem.Spec?.ClaimRef?.Uid
                            };

                            // The filter above already guarantees an iSCSI section, so this block
                            // runs once for every volume kept. One telemetry event is therefore
                            // counted per new iSCSI volume.
                            if (iscsiStorageItem.Spec?.Iscsi != null)
                            {
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string,string>(){ {"Type", "iscsi"} });

                                iscsiDiskPersistenceVolume.VolumeSource = "Iscsi";
                                // Only Spec is null-conditional in these assignments. Iscsi itself
                                // is known to be non-null at this point, so accessing its fields
                                // directly is safe.
                                iscsiDiskPersistenceVolume.FsType = iscsiStorageItem.Spec?.Iscsi.FsType;
                                iscsiDiskPersistenceVolume.ReadOnly = iscsiStorageItem.Spec?.Iscsi.ReadOnly;
                                iscsiDiskPersistenceVolume.Iqn = iscsiStorageItem.Spec?.Iscsi.Iqn;
                                iscsiDiskPersistenceVolume.IscsiInterface = iscsiStorageItem.Spec?.Iscsi.IscsiInterface;
                                iscsiDiskPersistenceVolume.Lun = iscsiStorageItem.Spec?.Iscsi.Lun;
                                iscsiDiskPersistenceVolume.InitiatorName = iscsiStorageItem.Spec?.Iscsi.InitiatorName;
                            }

                            iscsiDiskPersistentVolumes.Add(iscsiDiskPersistenceVolume);
                        }
                        Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - END Collecting IscsiDisk PV information for host {_config.Host}...");
                        // The assignment happens only after every item has been built. An
                        // exception partway through the loop therefore leaves the previously
                        // stored list untouched.
                        _info.KubernetesInformation.IscsiDiskPersistentVolumes = _info.KubernetesInformation.IscsiDiskPersistentVolumes.Concat(iscsiDiskPersistentVolumes).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // This catch covers deserialization, filtering and record building. A failure
                    // is logged with the host and the full exception, and the collection does not
                    // rethrow it.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Iscsi for host {_config.Host}...Exception: {ex}");
                }
            }

        }

        /// <summary>
        /// Mirrors the iSCSI collector, keeping items whose spec has a local section and recording
        /// that section's filesystem type and path. It reissues the same kubectl listing instead of
        /// sharing the earlier output, so each collector depends only on its own command result.
        /// </summary>
        private async Task CollectLocalPersistentVolumesAsync(
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting Local PV data for host {_config.Host}...");

            var localPersistentVolumes = new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesLocalPersistentVolume>();

            var localPvJsonResult = await Connector.ExecuteCommand(
                CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None, 30),
                progress, cancellationToken);

            if (!string.IsNullOrWhiteSpace(localPvJsonResult))
            {
                try
                {
                    // If parsing fails, the catch at the end of this method logs the error and
                    // leaves LocalPersistentVolumes unchanged.
                    var localPVItemRoot = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(localPvJsonResult);

                    if (localPVItemRoot != null)
                    {
                        // Only volumes that carry a local section pass this filter. A null Spec is
                        // treated as not local.
                        foreach(var localPersistItem in localPVItemRoot.Items.Where(item => item.Spec?.Local != null))
                        {
                            // Duplicates are detected by a case-insensitive uid match against the
                            // stored local list as it was before this run.
                            if (_info.KubernetesInformation.LocalPersistentVolumes.Any(
                                    volume => volume.Uid.Equals(localPersistItem.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {localPersistItem.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesLocalPersistentVolume for {localPersistItem.Metadata?.Name} ...");

                            // Claim details stay null when the volume has no claim reference, as
                            // with a volume that has never been bound.
                            var localPersistenceVolume = new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesLocalPersistentVolume
                            {
                                PersistentVolumeName = localPersistItem.Metadata?.Name,
                                CreationTime = localPersistItem.Metadata?.CreationTimestamp,
                                Uid = localPersistItem.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = localPersistItem.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = localPersistItem.Spec?.VolumeMode,
                                Phase = localPersistItem.Status?.Phase,
                                CapacityBytes = GartaTro.AssetType.Ssh.Helpers.KubernetesHelpers.GetSizeValueFromString(localPersistItem.Spec?.Capacity
                                    ?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B),
                                StorageClassName = localPersistItem.Spec?.StorageClassName,
                                ReclaimPolicy = localPersistItem.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = localPersistItem.Spec?.ClaimRef?.Name,
                                PvcNameSpace = localPersistItem.Spec?.ClaimRef?.Namespace,
                                PvcUid = localPersistItem.Spec?.ClaimRef?.Uid
                            };

                            // The filter guarantees this block runs for every volume kept, so each
                            // new local volume adds one telemetry event of type local.
                            if (localPersistItem.Spec?.Local != null)
                            {
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string,string>(){ {"Type", "local"} });

                                localPersistenceVolume.VolumeSource = "Local";
                                localPersistenceVolume.FsType = localPersistItem.Spec?.Local?.FsType;
                                // The node path comes straight from the local source. No
                                // node-affinity data is read.
                                localPersistenceVolume.Path = localPersistItem.Spec?.Local?.Path;
                            }

                            localPersistentVolumes.Add(localPersistenceVolume);
                        }
                        Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - END Collecting Local PV information for host {_config.Host}...");
                        // The list built here is appended to the stored local list only when parsing
                        // and every build step succeeded.
                        _info.KubernetesInformation.LocalPersistentVolumes = _info.KubernetesInformation.LocalPersistentVolumes.Concat(localPersistentVolumes).ToList();
                    }
                }
                catch (Exception ex)
                {
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Local for host {_config.Host}...Exception: {ex}");
                }
            }

        }
    }
}
