/*
 * Reads the cluster's persistent volumes over the remote shell and records the ones backed by NFS
 * or by Photon persistent disks in the shared Kubernetes information. Each of the two methods runs
 * the same elevated kubectl query and parses the JSON listing. It keeps only volumes of its own
 * type whose UID is not already in its stored list, builds a record with common and type-specific
 * fields, and logs one telemetry event per volume. Each method then appends the records built in
 * that pass to its own stored list, and neither reads the other's list.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Ssh.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Collects NFS-backed persistent volumes; clusterIp is copied unchanged into each record's
        /// Cluster field, and results reach the caller only through the stored list and the logs.
        /// </summary>
        private async Task ReadNfsPersistentVolumeDataAsync(
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken,
            string clusterIp)
        {
            Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - START Collecting NFS PV data for host {_config.Host}...");

            // Holds the records built in this pass; it is added to the stored NFS list only once every
            // matching volume has been processed without an exception.
            List<KubernetesNfsPersistentVolume> nfsPvList = new List<KubernetesNfsPersistentVolume>();

            // jq -c compacts the kubectl JSON to a single line before it comes back; the Photon
            // reader runs the same query separately rather than sharing this output.
            string persistentVolumesJsonString = await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None, 30), progress, cancellationToken).ConfigureAwait(false);

            // When the output is empty or whitespace, parsing is skipped and the stored NFS list
            // stays as it was.
            if (!string.IsNullOrWhiteSpace(persistentVolumesJsonString))
            {
                // Exceptions from deserialising or building records land in the catch below.
                // Because the assignment to the stored list comes last, a failure partway through
                // discards the partial results and leaves the previous list in place.
                try
                {
                    var persistentVolumes = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(persistentVolumesJsonString);

                    if (persistentVolumes != null)
                    {

                        // Only volumes whose spec carries an NFS source are considered; Photon
                        // disks and all other sources are left to their own readers.
                        foreach (var volume in persistentVolumes.Items.Where(item => item.Spec?.Nfs != null))
                        {
                            // UIDs are compared case-insensitively against the stored NFS volumes.
                            // A volume without metadata has a null UID, which never matches an
                            // existing UID, so it is not skipped here.
                            if (_info.KubernetesInformation.NfsPersistentVolumes.Any(existing => existing.Uid.Equals(volume.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - detected this item {volume.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Info,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesNfsPersistentVolume for {volume.Metadata?.Name} ...");

                            // Fields shared by every volume type. Null-conditional access turns
                            // missing metadata, spec, status or claim sections into null values
                            // rather than exceptions. AccessMode keeps only the first listed mode,
                            // so a volume listing ReadWriteOnce and ReadOnlyMany records
                            // ReadWriteOnce, and one with no modes records null.
                            KubernetesNfsPersistentVolume data = new KubernetesNfsPersistentVolume
                            {
                                PersistentVolumeName = volume.Metadata?.Name,
                                CreationTime = volume.Metadata?.CreationTimestamp,
                                Uid = volume.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = volume.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = volume.Spec?.VolumeMode,
                                Phase = volume.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(volume.Spec?.Capacity?.Storage, StorageSizeUnit.GB, StorageSizeUnit.B),
                                StorageClassName = volume.Spec?.StorageClassName,
                                ReclaimPolicy = volume.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = volume.Spec?.ClaimRef?.Name,
                                PvcNameSpace = volume.Spec?.ClaimRef?.Namespace,
                                PvcUid = volume.Spec?.ClaimRef?.Uid,
                            };

                            // The filter above already guarantees an NFS source, so this block
                            // runs for every volume that reaches it. That yields one "nfs"
                            // telemetry event per recorded volume before the NFS-specific fields
                            // are filled in.
                            if (volume.Spec?.Nfs != null)
                            {
                                Session.Telemetry.AddEvent("GenericCollectionStats",
                                        "K8PersistentVolumeType",
                                        new Dictionary<string, string> {
                                                { "Type", "nfs" }
                                        });
                                data.VolumeSource = "NFS";
                                data.FsType = volume.Spec?.Nfs?.FsType;
                                data.Server = volume.Spec?.Nfs?.Server;
                                data.ReadOnly = volume.Spec?.Nfs?.ReadOnly;
                            }
                            nfsPvList.Add(data);
                        }

                        Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - END Collecting NFS PV information for host {_config.Host}...");
                        // The stored list now holds the earlier volumes plus those built in this pass.
                        _info.KubernetesInformation.NfsPersistentVolumes = (_info.KubernetesInformation.NfsPersistentVolumes ?? Enumerable.Empty<KubernetesNfsPersistentVolume>()).Concat(nfsPvList).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // Logs the full exception without rethrowing, so the caller carries on with
                    // the rest of its collection.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: NFS for host {_config.Host}...Exception: {ex}");
                }

            }
        }

        /// <summary>
        /// Photon counterpart of the NFS reader. It uses the same query, duplicate check and common
        /// fields, and differs only in the spec source it filters on, the stored list it checks and
        /// appends to, and the PdId it records.
        /// </summary>
        private async Task ReadPhotonPdPersistentVolumeDataAsync(
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken,
            string clusterIp)
        {
            Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - START Collecting Photon Persistent Disk PV data for host {_config.Host}...");

            List<KubernetesPhotonPdPersistentVolume> photonPdList = new List<KubernetesPhotonPdPersistentVolume>();

            string persistentVolumesJsonString = await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None, 30), progress, cancellationToken).ConfigureAwait(false);

            // Empty or whitespace output leaves the stored Photon list untouched.
            if (!string.IsNullOrWhiteSpace(persistentVolumesJsonString))
            {
                try
                {
                    var persistentVolumes = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(persistentVolumesJsonString);

                    if(persistentVolumes != null)
                    {

                        // Only volumes whose spec carries a Photon persistent disk source are
                        // considered.
                        foreach (var volume in persistentVolumes.Items.Where(item => item.Spec?.PhotonPersistentDisk != null))
                        {
                            // UIDs are compared case-insensitively against the stored Photon
                            // volumes, not the NFS ones, so the two duplicate checks are
                            // independent.
                            if (_info.KubernetesInformation.PhotonPdVolumePersistentVolumes.Any(existing => existing.Uid.Equals(volume.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - detected this item {volume.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Info,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesPhotonPdPersistentVolume for {volume.Metadata?.Name} ...");

                            KubernetesPhotonPdPersistentVolume data = new KubernetesPhotonPdPersistentVolume
                            {
                                PersistentVolumeName = volume.Metadata?.Name,
                                CreationTime = volume.Metadata?.CreationTimestamp,
                                Uid = volume.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = volume.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = volume.Spec?.VolumeMode,
                                Phase = volume.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(volume.Spec?.Capacity?.Storage, StorageSizeUnit.GB, StorageSizeUnit.B),
                                StorageClassName = volume.Spec?.StorageClassName,
                                ReclaimPolicy = volume.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = volume.Spec?.ClaimRef?.Name,
                                PvcNameSpace = volume.Spec?.ClaimRef?.Namespace,
                                PvcUid = volume.Spec?.ClaimRef?.Uid,
                            };

                            // Always true after the filter, so each recorded volume yields one
                            // "photonPd" telemetry event together with its file system type and
                            // disk id.
                            if (volume.Spec?.PhotonPersistentDisk != null)
                            {
                                Session.Telemetry.AddEvent("GenericCollectionStats",
                                        "K8PersistentVolumeType",
                                        new Dictionary<string, string> {
                                                { "Type", "photonPd" }
                                        });
                                data.VolumeSource = "Photon Persistent Disk";
                                data.FsType = volume.Spec?.PhotonPersistentDisk?.FsType;
                                data.PdId = volume.Spec?.PhotonPersistentDisk?.PdId;
                            }
                            photonPdList.Add(data);
                        }

                        Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - END Collecting Photon Persistent Disk PV information for host {_config.Host}...");
                        // Appends this pass's records to the stored Photon list; an exception
                        // earlier in the try block leaves the previous list in place.
                        _info.KubernetesInformation.PhotonPdVolumePersistentVolumes = (_info.KubernetesInformation.PhotonPdVolumePersistentVolumes ?? Enumerable.Empty<KubernetesPhotonPdPersistentVolume>()).Concat(photonPdList).ToList();
                    }

                }
                catch (Exception ex)
                {
                    // As with NFS, the exception is logged and swallowed, so a malformed listing
                    // affects only this volume type.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Photon Persistent Disk for host {_config.Host}...Exception: {ex}");
                }

            }
        }
    }
}
