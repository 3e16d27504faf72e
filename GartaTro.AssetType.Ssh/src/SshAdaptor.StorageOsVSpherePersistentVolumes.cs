/*
 * Collects Kubernetes persistent volumes from a host over SSH and records the ones backed by
 * StorageOS or vSphere volumes in the host's inventory. Each of the two methods runs the same
 * elevated kubectl listing through the connector and deserializes the compact JSON into a
 * persistent-volume root. It keeps only items of its own source type and skips any whose UID is
 * already in the matching inventory list. New items are mapped to a common set of fields plus
 * source-specific ones, counted in telemetry, and written as a list to
 * _info.KubernetesInformation. The methods share only that inventory object and each reads and
 * writes its own list, so either can run first.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Resources;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using SshCommandOptions = GartaTro.Ssh.Client.SshCommandOptions;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
       
        /// <summary>
        /// Stamps clusterIp on every volume it builds as Cluster; progress and cancellationToken
        /// are passed only to the command run.
        /// </summary>
        private async Task GetKubernetesStorageOSVolumePersistentVolumes(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)

        {
            Trace.Log(LogLevel.Info,
                $"SshAdapter.Kubernetes - START Collecting StorageOs Volume PV data for host {this._config.Host}...");

            // Holds only the volumes built during this call; items skipped as already scanned
            // never enter it.
            List<KubernetesStorageOsPersistentVolume> persistentVolumes =
                new List<KubernetesStorageOsPersistentVolume>();

            // Elevated kubectl output is piped through jq -c, so the whole list arrives on
            // standard output as a single compact JSON document.
            var kubeCommand =
                CommandFactory.CreateElevatedCommand(
                    "kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                    SshCommandOptions.None, 30);
            // The await sits outside the try below, so an error or cancellation raised while
            // running the command leaves this method instead of being logged as a parse failure.
            var persistentVolumesResult =
                await Connector.ExecuteCommand(kubeCommand, progress, cancellationToken, true);

            // Empty or whitespace-only output means nothing is parsed, and the existing StorageOS
            // list in the inventory is left as it was.
            if (!String.IsNullOrWhiteSpace(persistentVolumesResult))
            {
                try
                {
                    // Any JSON error while deserializing into the shared persistent-volume model
                    // lands in the catch below.
                    var kubernetesPersistentVolumesRoot =
                        JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(
                            persistentVolumesResult);

                    // A literal null document yields a null root, and then nothing is assigned to
                    // the inventory either.
                    if (kubernetesPersistentVolumesRoot != null)
                    {
                        // Only items whose spec carries a StorageOS section pass the filter;
                        // vSphere-backed items are handled by the method below.
                        foreach (var item in kubernetesPersistentVolumesRoot.Items.Where(item =>
                                     item.Spec?.StorageOs != null))
                        {
                            // UIDs are compared case-insensitively against volumes already in the
                            // inventory, so an existing entry with Uid "ABC-1" causes an item with
                            // Uid "abc-1" to be skipped.
                            if (this._info.KubernetesInformation.StorageOsVolumePersistentVolumes.Any(volume =>
                                    volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                // Whoa the volume was already scanned, skip it
                                Trace.Log(LogLevel.Info,
                                    $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Info,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesStorageOsPersistentVolume for {item.Metadata?.Name} ...");

                            // Null-conditional reads turn missing metadata, spec, status or claim
                            // parts into null fields instead of throwing. Only the first access
                            // mode is kept, so a PV listing ReadWriteOnce and ReadOnlyMany records
                            // just ReadWriteOnce. The capacity text goes to the helper with Gi as
                            // the source unit and B as the target.
                            KubernetesStorageOsPersistentVolume persistentVolumeForStorageOs =
                                new KubernetesStorageOsPersistentVolume
                                {
                                    PersistentVolumeName = item.Metadata?.Name,
                                    CreationTime = item.Metadata?.CreationTimestamp,
                                    Uid = item.Metadata?.Uid,
                                    Cluster = clusterIp,
                                    AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                    VolumeMode = item.Spec?.VolumeMode,
                                    Phase = item.Status?.Phase,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                        item.Spec?.Capacity?.Storage, StorageSizeUnit.GiB,
                                        StorageSizeUnit.B),
                                    StorageClassName = item.Spec?.StorageClassName,
                                    ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                    Pvc = item.Spec?.ClaimRef?.Name,
                                    PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                    PvcUid = item.Spec?.ClaimRef?.Uid
                                };

                            //Do Type Specific Pieces Here
                            if (item.Spec?.StorageOs != null)
                            {                               
                                // Emits one telemetry event per newly built StorageOS volume, so
                                // skipped duplicates are not counted.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string> { { "Type", "storageOs" } });
                                persistentVolumeForStorageOs.VolumeSource = "StorageOS Volume";
                                persistentVolumeForStorageOs.FsType = item.Spec?.StorageOs?.FsType;
                                persistentVolumeForStorageOs.VolumeName = item.Spec?.StorageOs?.VolumeName;
                                persistentVolumeForStorageOs.VolumeNamespace =
                                    item.Spec?.StorageOs?.VolumeNamespace;
                                persistentVolumeForStorageOs.ReadOnly = item.Spec?.StorageOs?.ReadOnly;
                            }


                            persistentVolumes.Add(persistentVolumeForStorageOs);
                        }

                        Trace.Log(LogLevel.Info,
                            $"SshAdapter.Kubernetes - END Collecting StorageOs Volume PV information for host {this._config.Host}...");

                        // Appends the volumes built in this call to the inventory's StorageOS list.
                        // If an exception was thrown above, this line is never reached and the
                        // partly built list is dropped.
                        _info.KubernetesInformation.StorageOsVolumePersistentVolumes =
                            _info.KubernetesInformation.StorageOsVolumePersistentVolumes.Concat(persistentVolumes).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // Parse and mapping errors are logged here and swallowed, so the method still
                    // completes normally.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: StorageOs Volume for host {this._config.Host}...Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Follows the same steps as the StorageOS method, but selects vSphere-backed volumes and
        /// stores them in VSpherePersistentVolumes.
        /// </summary>
        private async Task GetKubernetesVolumePersistentVolumes(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)

        {
            Trace.Log(LogLevel.Info,
                $"SshAdapter.Kubernetes - START Collecting vSphere Volume PV data for host {this._config.Host}...");

            List<KubernetesVSphereVolumePersistentVolume> persistentVolumes =
                new List<KubernetesVSphereVolumePersistentVolume>();

            // Runs the same listing again instead of reusing the StorageOS output, so each method
            // works from its own snapshot of the cluster.
            var kubeCommand =
                CommandFactory.CreateElevatedCommand(
                    "kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                    SshCommandOptions.None, 30);
            var persistentVolumesResult =
                await Connector.ExecuteCommand(kubeCommand, progress, cancellationToken, true);

            // Whitespace-only or empty output leaves the existing vSphere list untouched.
            if (!String.IsNullOrWhiteSpace(persistentVolumesResult))
            {
                try
                {
                    var kubernetesPersistentVolumesRoot =
                        JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(
                            persistentVolumesResult);

                    if (kubernetesPersistentVolumesRoot != null)
                    {
                        // Only items whose spec has a vSphere volume section are considered here.
                        foreach (var item in kubernetesPersistentVolumesRoot.Items.Where(item =>
                                     item.Spec?.VSphereVolume != null))
                        {
                            // Deduplicates against VSpherePersistentVolumes by case-insensitive
                            // UID, exactly as the StorageOS method does against its own list.
                            if (this._info.KubernetesInformation.VSpherePersistentVolumes.Any(volume =>
                                    volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                // Whoa the volume was already scanned, skip it
                                Trace.Log(LogLevel.Info,
                                    $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Info,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesVspherePersistentVolume for {item.Metadata?.Name} ...");

                            // Uses the same common field mapping as the StorageOS volume,
                            // including the first-access-mode rule and the Gi-to-B capacity call.
                            KubernetesVSphereVolumePersistentVolume persistentVolumeForVSphere =
                                new KubernetesVSphereVolumePersistentVolume
                                {
                                    PersistentVolumeName = item.Metadata?.Name,
                                    CreationTime = item.Metadata?.CreationTimestamp,
                                    Uid = item.Metadata?.Uid,
                                    Cluster = clusterIp,
                                    AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                    VolumeMode = item.Spec?.VolumeMode,
                                    Phase = item.Status?.Phase,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                        item.Spec?.Capacity?.Storage, StorageSizeUnit.GiB,
                                        StorageSizeUnit.B),
                                    StorageClassName = item.Spec?.StorageClassName,
                                    ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                    Pvc = item.Spec?.ClaimRef?.Name,
                                    PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                    PvcUid = item.Spec?.ClaimRef?.Uid
                                };

                            //Do Type Specific Pieces Here
                            if (item.Spec?.VSphereVolume != null)
                            {                                   
                                // Counts each new vSphere volume in telemetry under the type
                                // "vSphere Volume".
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string> { { "Type", "vSphere Volume" } });
                                persistentVolumeForVSphere.VolumeSource = "vSphere Volume";
                                // The source's fsType is stored in FilesystemType here, whereas
                                // the StorageOS model stores it in FsType.
                                persistentVolumeForVSphere.FilesystemType = item.Spec?.VSphereVolume?.FsType;
                                persistentVolumeForVSphere.VolumePath = item.Spec?.VSphereVolume?.VolumePath;                                   
                            }

                            persistentVolumes.Add(persistentVolumeForVSphere);
                        }

                        Trace.Log(LogLevel.Info,
                            $"SshAdapter.Kubernetes - END Collecting vSphere Volume PV information for host {this._config.Host}...");

                        // Appends the volumes built in this call to the inventory's vSphere list; an
                        // exception above skips this line and discards the partly built list.
                        _info.KubernetesInformation.VSpherePersistentVolumes =
                            _info.KubernetesInformation.VSpherePersistentVolumes.Concat(persistentVolumes).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // Errors from parsing or mapping are logged and swallowed, so the caller sees
                    // a normal completion.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: vSphere Volume for host {this._config.Host}...Exception: {ex}");
                }
            }
        }
    }
}
