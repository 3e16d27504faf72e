/*
 * Collects Kubernetes persistent volumes backed by Azure File shares and by Azure Disks from a
 * host reached over SSH, and merges them into the adaptor's stored Kubernetes information. Each
 * method runs the same kubectl query on its own, deserializes the JSON, keeps only volumes of its
 * own source type, and builds one record per volume tagged with the given cluster address. Volumes
 * whose Uid is already stored are skipped. The stored list for that type is replaced only after
 * parsing and mapping finish without an exception, so a bad response leaves earlier results in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.KubectlModels;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor
    {
        /// <summary>
        /// Gathers Azure File volumes into KubernetesInformation.AzureFilePersistentVolumes. It
        /// returns without changes when the command output is empty or whitespace. Errors from the
        /// SSH call itself are outside the try block and reach the caller, while JSON and mapping
        /// errors are logged and swallowed.
        /// </summary>
        private async Task CollectAzureFilePersistentVolumes(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            this.Trace.Log(LogLevel.Info,
                $"SshAdapter.Kubernetes - START Collecting Azure File PV data for host {this._config.Host}...");

            var items = new List<KubernetesAzureFilePersistentVolume>();
            // jq -c compacts the JSON onto a single line before it is returned over SSH.
            var subCommand = "kubectl get PersistentVolume --all-namespaces -o json | jq -c";

            var result = await this.Connector.ExecuteCommand(subCommand, progress, cancellationToken, outputAnswer: SshExecOptions.Optional, timeout: 30);
            if (string.IsNullOrWhiteSpace(result)) 
                return;

            //parse the data
            try
            {
                var root = JsonConvert.DeserializeObject<PersistentVolumes.KubernetesPersistentVolumesRoot>(result);

                // A null root, as produced by the JSON text null, leaves the stored data
                // untouched.
                if (root != null)
                {
                    // Start from what earlier calls stored, treating a missing list as empty, so
                    // new volumes follow the existing ones.
                    items.AddRange(this._info.KubernetesInformation.AzureFilePersistentVolumes ?? Enumerable.Empty<KubernetesAzureFilePersistentVolume>());

                    // Only entries whose spec has an azureFile source are used; Azure Disk entries
                    // are handled by CollectAzureDiskPersistentVolumes.
                    foreach (var source in root.Items.Where(x => x.Spec?.AzureFile != null))
                    {
                        // Uids compare case-insensitively, so a stored "ABC-1" matches an incoming
                        // "abc-1" and that volume is logged and skipped rather than added a second
                        // time.
                        if (this._info.KubernetesInformation.AzureFilePersistentVolumes.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                        {
                            this.Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                            continue;
                        }

                        this.Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - Starting to build KubernetesAzureFilePersistentVolume for {source.Metadata?.Name} ...");

                        // Only the first access mode is kept, or null when none are listed. The
                        // claim name, namespace and uid come from claimRef and stay null when the
                        // volume has none. The capacity string goes to
                        // KubernetesHelpers.GetSizeValueFromString with GigaByte and Byte as the
                        // unit arguments.
                        KubernetesAzureFilePersistentVolume newItem = new()
                        {
                            PersistentVolumeName = source.Metadata?.Name,
                            CreationTime = source.Metadata.CreationTimestamp,
                            Uid =  source.Metadata?.Uid,
                            Cluster = clusterIp,

                            AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                            VolumeMode = source.Spec?.VolumeMode,
                            Phase = source.Status?.Phase,
                            CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage, StorageSizeUnit.GigaByte, StorageSizeUnit.Byte),
                            StorageClassName = source.Spec?.StorageClassName,
                            ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                            Pvc = source.Spec?.ClaimRef?.Name, 
                            PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                            PvcUid = source.Spec?.ClaimRef?.Uid,
                        };

                        if (source.Spec?.AzureFile != null)
                        {
                            // One telemetry event is recorded for each newly added volume; skipped
                            // volumes record none.
                            Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>() { { "Type", "azureFile" } });
                            newItem.VolumeSource = "Azure File";
                            newItem.ShareName = source.Spec?.AzureFile?.ShareName;
                            newItem.ReadOnly = source.Spec?.AzureFile?.ReadOnly;
                        }

                        items.Add(newItem);
                    }


                    this.Trace.Log(LogLevel.Info,
                        $"SshAdapter.Kubernetes - END Collecting Azure File PV information for host {this._config.Host}...");

                    items.InsertRange(0, this._info.KubernetesInformation.AzureFilePersistentVolumes);
                    // The property is assigned last, so an exception anywhere above leaves the
                    // previously stored list as it was.
                    this._info.KubernetesInformation.AzureFilePersistentVolumes = items;
                }
            }
            catch (Exception ex)
            {
                // The exception text is logged together with the host and is not rethrown, so the
                // caller continues with other collection steps.
                this.Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Azure File for host {this._config.Host}...Exception: {ex}");
            }
        }

        /// <summary>
        /// Same flow as CollectAzureFilePersistentVolumes, but for volumes with an azureDisk
        /// source, stored in KubernetesInformation.AzureDiskPersistentVolumes. It returns early on
        /// empty output, and only parse and mapping errors are caught.
        /// </summary>
        private async Task CollectAzureDiskPersistentVolumes(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            this.Trace.Log(LogLevel.Info,
                $"SshAdapter.Kubernetes - START Collecting Azure Disk PV data for host {this._config.Host}...");

            var items = new List<KubernetesAzureDiskPersistentVolume>();
            var subCommand = "kubectl get PersistentVolume --all-namespaces -o json | jq -c";

            var result = await this.Connector.ExecuteCommand(subCommand, progress, cancellationToken, outputAnswer: SshExecOptions.Optional, timeout: 30);
            if (string.IsNullOrWhiteSpace(result))
                return;

            //parse the data
            try
            {
                var root = JsonConvert.DeserializeObject<PersistentVolumes.KubernetesPersistentVolumesRoot>(result);

                if (root != null)
                {
                    // Existing disk volumes from earlier calls are the starting point, and a null
                    // list counts as empty.
                    items.AddRange(this._info.KubernetesInformation.AzureDiskPersistentVolumes ?? Enumerable.Empty<KubernetesAzureDiskPersistentVolume>());

                    // Entries without an azureDisk source, including Azure File ones, are ignored
                    // here.
                    foreach (var source in root.Items.Where(x => x.Spec?.AzureDisk != null))
                    {
                        // Same case-insensitive Uid check as for file volumes, so a disk already
                        // recorded is not added again.
                        if (this._info.KubernetesInformation.AzureDiskPersistentVolumes.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                        {
                            this.Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                            continue;
                        }

                        this.Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - Starting to build AzureDiskKubernetesPersistentVolume for {source.Metadata?.Name} ...");

                        // The shared PV fields are mapped exactly as for Azure File volumes,
                        // including first access mode only and claimRef-derived claim fields.
                        KubernetesAzureDiskPersistentVolume newItem = new()
                        {
                            PersistentVolumeName = source.Metadata?.Name,
                            CreationTime = source.Metadata.CreationTimestamp,
                            Uid = source.Metadata?.Uid,
                            Cluster = clusterIp,

                            AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                            VolumeMode = source.Spec?.VolumeMode,
                            Phase = source.Status?.Phase,
                            CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage, StorageSizeUnit.GigaByte, StorageSizeUnit.Byte),
                            StorageClassName = source.Spec?.StorageClassName,
                            ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                            Pvc = source.Spec?.ClaimRef?.Name,
                            PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                            PvcUid = source.Spec?.ClaimRef?.Uid,
                        };

                        if (source.Spec?.AzureDisk != null)
                        {
                            // Telemetry is tagged azureDisk and is emitted once for each disk
                            // volume added.
                            Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>() { { "Type", "azureDisk" } });
                            newItem.VolumeSource = "Azure Disk";
                            // Disk-specific settings are copied as given in the azureDisk source:
                            // filesystem type, caching mode, read-only flag, disk name, URI and
                            // kind.
                            newItem.FsType = source.Spec?.AzureDisk?.FsType;
                            newItem.CachingMode = source.Spec?.AzureDisk?.CachingMode;
                            newItem.ReadOnly = source.Spec?.AzureDisk?.ReadOnly;
                            newItem.DiskName = source.Spec?.AzureDisk?.DiskName;
                            newItem.DiskURI = source.Spec?.AzureDisk?.DiskUri;
                            newItem.Kind = source.Spec?.AzureDisk?.Kind;
                        }

                        items.Add(newItem);
                    }


                    this.Trace.Log(LogLevel.Info,
                        $"SshAdapter.Kubernetes - END Collecting Azure Disk PV information for host {this._config.Host}...");

                    items.InsertRange(0, this._info.KubernetesInformation.AzureDiskPersistentVolumes);
                    // Replacing the property only at this point keeps the earlier disk list intact
                    // if any step above throws.
                    this._info.KubernetesInformation.AzureDiskPersistentVolumes = items;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the host and swallowed, so a malformed disk
                // response does not end the caller's collection.
                this.Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Azure Disk for host {this._config.Host}...Exception: {ex}");
            }
        }
    }
}
