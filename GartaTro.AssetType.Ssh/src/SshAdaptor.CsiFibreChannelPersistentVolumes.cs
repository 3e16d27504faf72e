/*
 * Lists every Kubernetes persistent volume by running kubectl with elevated rights over the remote
 * shell, then keeps either the CSI-backed or the Fibre Channel-backed ones and stores them on the
 * shared _info.KubernetesInformation collections. The two methods are independent. Each runs the
 * same listing command and parses it into KubernetesPersistentVolumesRoot. Each skips volumes
 * whose UID is already in its own stored collection, then maps the common metadata, claim and
 * capacity fields before the source-specific ones. Every newly recorded volume emits one telemetry
 * event naming its type. New volumes are added to a stored collection only when the whole listing
 * parses and maps without an exception.
 */
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh
{
    /// <summary>
    /// The GartaTro Collector adapter implementation for the Ssh asset type
    /// </summary>
    public partial class SshAdaptor : AssetAdaptorBase
    {

        /// <summary>
        /// The duplicate check reads _info.KubernetesInformation.CsiPersistentVolumes before
        /// anything is assigned, so a null collection there makes Any throw, which the catch below
        /// logs. clusterIp is copied unchanged into every record's Cluster field.
        /// </summary>
        private async Task GatherCsiPVData(IProgress<IProgressDetails> progress, CancellationToken cancellationToken,
            string clusterIp)
        {
            Trace.Log(LogLevel.Info,
                $"SshAdapter.Kubernetes - START Collecting CSI PV data for host {this._config.Host}...");

            List<KubernetesCsiPersistentVolume> cpv = new List<KubernetesCsiPersistentVolume>();

            // The output is piped through jq -c so the JSON arrives compact. This await sits
            // outside the try block, so a failure or cancellation from the command reaches the
            // caller instead of being logged here.
            var kubernetesCsiPersistentVolumes =
                await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c"), progress, cancellationToken);


            // Empty or whitespace-only output skips parsing and leaves the stored CSI list exactly
            // as it was.
            if (!string.IsNullOrWhiteSpace(kubernetesCsiPersistentVolumes))
            {
                try
                {
                    var kubernetesCsiPersistentVolume =JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(kubernetesCsiPersistentVolumes);

                    if (kubernetesCsiPersistentVolume != null)
                    {
                        // A null Items list throws here and lands in the catch, which again leaves
                        // the stored list unchanged.
                        foreach (var map in kubernetesCsiPersistentVolume.Items)
                        {
                            if (map.Spec?.Csi != null)
                            {
                                // UIDs are compared ignoring case against the list already stored
                                // on _info, not against cpv. A volume recorded by an earlier pass
                                // is therefore skipped and is not added to this pass's list.
                                if (_info.KubernetesInformation.CsiPersistentVolumes.Any(volume =>
                                        volume.Uid.Equals(map.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                                {
                                    Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - detected this item {map.Metadata?.Uid} was already scanned ... skipping ");
                                    continue;
                                }


                                Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - Starting to build KubernetesCsiPersistentVolume for {map.Metadata?.Name} ...");

                                // Only the first access mode is kept, so a spec listing
                                // ReadWriteOnce then ReadOnlyMany records ReadWriteOnce. Capacity
                                // arrives as a Kubernetes quantity string such as 10Gi and is
                                // handed to the helper with GIBI and BYTE units to produce
                                // CapacityBytes.
                                var csi = new KubernetesCsiPersistentVolume
                                {
                                    PersistentVolumeName = map.Metadata?.Name,
                                    CreationTime = map.Metadata?.CreationTimestamp,
                                    Uid = map.Metadata?.Uid,
                                    Cluster = clusterIp,
                                    AccessMode = map.Spec?.AccessModes?.FirstOrDefault(),
                                    VolumeMode = map.Spec?.VolumeMode,
                                    Phase = map.Status?.Phase,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                        map.Spec?.Capacity?.Storage,
                                        StorageSizeUnit.GiB, StorageSizeUnit.B),
                                    StorageClassName = map.Spec?.StorageClassName,
                                    ReclaimPolicy = map.Spec?.PersistentVolumeReclaimPolicy,
                                    Pvc = map.Spec?.ClaimRef?.Name,
                                    PvcNameSpace = map.Spec?.ClaimRef?.Namespace,
                                    PvcUid = map.Spec?.ClaimRef?.Uid,
                                };
                                if (map.Spec?.Csi != null)
                                {
                                    // One event is sent per newly recorded volume, so skipped
                                    // duplicates add nothing to the telemetry count.
                                    Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", 
                                        new Dictionary<string, string>()
                                    {
                                        { "Type", "csi" }
                                    });
                                    csi.VolumeSource = "csi";
                                    csi.CsiDriver = map.Spec?.Csi?.Driver;
                                    csi.FilesystemType = map.Spec?.Csi?.FsType;
                                    // Protocol, ArrayID and VolumeGroup come from the driver's
                                    // volumeAttributes and are null when that section is missing.
                                    csi.Protocol = map.Spec?.Csi?.VolumeAttributes?.Protocol;
                                    csi.ArrayId = map.Spec?.Csi?.VolumeAttributes?.ArrayID;
                                    csi.VolumeGroup = map.Spec?.Csi?.VolumeAttributes?.VolumeGroup;
                                    csi.VolumeHandle = map.Spec?.Csi?.VolumeHandle;
                                }

                                // Volumes are collected locally first, so a later exception
                                // discards the whole pass rather than leaving a partial list.
                                cpv.Add(csi);
                            }
                        }

                        Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - END Collecting CSI PV information for host {_config.Host}...");

                        // This runs only after the loop finishes. It replaces the stored list with
                        // the earlier volumes followed by those newly built in this pass.
                        if (_info.KubernetesInformation.CsiPersistentVolumes != null)
                            cpv.InsertRange(0, _info.KubernetesInformation.CsiPersistentVolumes);
                        _info.KubernetesInformation.CsiPersistentVolumes = cpv;
                    }
                }
                catch(Exception ex)
                {
                    // The exception is logged at Critical and swallowed, so the caller carries on
                    // and whatever list was stored before stays in place.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type CSI for host {_config.Host}...Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Follows the same steps as GatherCsiPVData for volumes with a fibreChannel source and
        /// writes to FibreChannelPersistentVolumes. It issues its own kubectl call rather than
        /// reusing the CSI listing.
        /// </summary>
        private async Task GatherFibreChannelPVData(IProgress<IProgressDetails> progress, CancellationToken cancellationToken,
            string clusterIp)
        {
            Trace.Log(LogLevel.Info,
                $"SshAdapter.Kubernetes - START Collecting Fibre Channel PV data for host {this._config.Host}...");

            List<KubernetesFibreChannelPersistentVolume> cpv = new List<KubernetesFibreChannelPersistentVolume>();

            var kubernetesCsiPersistentVolumes =
                await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c"), progress, cancellationToken);


            if (!string.IsNullOrWhiteSpace(kubernetesCsiPersistentVolumes))
            {
                try
                {
                    var kubernetesCsiPersistentVolume =
                        JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(kubernetesCsiPersistentVolumes);

                    if (kubernetesCsiPersistentVolume != null)
                    {
                        foreach (var map in kubernetesCsiPersistentVolume.Items)
                        {
                            // Only the presence of a fibreChannel source decides inclusion here,
                            // so a volume is picked by this method independently of whether it
                            // also has a CSI source.
                            if (map.Spec?.FibreChannel != null)
                            {
                                // As in the CSI path, the case-insensitive UID check runs against
                                // the stored Fibre Channel list, not against this pass's cpv.
                                if (_info.KubernetesInformation.FibreChannelPersistentVolumes.Any(volume =>
                                        volume.Uid.Equals(map.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                                {
                                    Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - detected this item {map.Metadata?.Uid} was already scanned ... skipping ");
                                    continue;
                                }


                                Trace.Log(LogLevel.Info,
                                    $"SshAdapter.Kubernetes - Starting to build KubernetesFibreChannelPersistentVolume for {map.Metadata?.Name} ...");

                                var csi = new KubernetesFibreChannelPersistentVolume
                                {
                                    PersistentVolumeName = map.Metadata?.Name,
                                    CreationTime = map.Metadata?.CreationTimestamp,
                                    Uid = map.Metadata?.Uid,
                                    Cluster = clusterIp,
                                    AccessMode = map.Spec?.AccessModes?.FirstOrDefault(),
                                    VolumeMode = map.Spec?.VolumeMode,
                                    Phase = map.Status?.Phase,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                        map.Spec?.Capacity?.Storage,
                                        StorageSizeUnit.GiB, StorageSizeUnit.B),
                                    StorageClassName = map.Spec?.StorageClassName,
                                    ReclaimPolicy = map.Spec?.PersistentVolumeReclaimPolicy,
                                    Pvc = map.Spec?.ClaimRef?.Name,
                                    PvcNameSpace = map.Spec?.ClaimRef?.Namespace,
                                    PvcUid = map.Spec?.ClaimRef?.Uid,
                                };
                                if (map.Spec?.FibreChannel != null)
                                {
                                    Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", 
                                        new Dictionary<string, string>()
                                    {
                                        { "Type", "fibreChannel" }
                                    });
                                    csi.VolumeSource = "FibreChannel";
                                    // FibreChannel was already checked as non-null above, so its
                                    // members are read without further null checks. FsType, Lun
                                    // and ReadOnly are copied as given, and TargetWWNs and WWIDS
                                    // take the identifier lists from the spec.
                                    csi.FsType = map.Spec?.FibreChannel.FsType;
                                    csi.Lun = map.Spec?.FibreChannel.Lun;
                                    csi.ReadOnly = map.Spec?.FibreChannel.ReadOnly;
                                    csi.TargetWWNs = string.Join(",", map.Spec?.FibreChannel.TargetWwns ?? new List<string>());
                                    csi.WWIDS = string.Join(",", map.Spec?.FibreChannel.Wwids ?? new List<string>());
                                    
                                }

                                // Records are held in the local list until the loop completes,
                                // matching the all-or-nothing update used for CSI volumes.
                                cpv.Add(csi);
                            }
                        }

                        Trace.Log(LogLevel.Info,
                            $"SshAdapter.Kubernetes - END Collecting FibreChannel PV information for host {_config.Host}...");

                        // This replaces the stored Fibre Channel list with the earlier volumes plus
                        // this pass's new ones, only after every item has mapped without throwing.
                        if (_info.KubernetesInformation.FibreChannelPersistentVolumes != null)
                            cpv.InsertRange(0, _info.KubernetesInformation.FibreChannelPersistentVolumes);
                        _info.KubernetesInformation.FibreChannelPersistentVolumes = cpv;
                    }
                }
                catch(Exception ex)
                {
                    // Parsing and mapping errors are logged at Critical and not rethrown, leaving
                    // the previously stored Fibre Channel list untouched.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Fibre Channel for host {_config.Host}...Exception: {ex}");
                }
            }
        }
    }
}
