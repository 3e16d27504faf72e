/*
 * Queries a Kubernetes cluster over SSH for its persistent volumes and keeps those backed by Azure
 * managed disks or Azure file shares. Each of the two methods runs the same elevated kubectl
 * command and parses the compact JSON into KubernetesPersistentVolumesRoot. It keeps only items of
 * one source kind, builds one record per item and stores the list on the shared
 * _info.KubernetesInformation, replacing what was there. Each method reads and writes only its own
 * list there, so their call order does not change either result.
 */
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Models;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Ssh.Client;
using System;
using System.Threading;

namespace GartaTro.AssetType.Ssh
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using global::GartaTro.AssetType.Ssh.DataModel;
    using global::GartaTro.AssetType.Ssh.DataModel.GPU;
    using global::GartaTro.AssetType.Ssh.DataModel.Kubernetes;
    using global::GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
    using global::GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
    using global::GartaTro.AssetType.Ssh.Helpers;
    using Newtonsoft.Json;

    public partial class SshAdaptor : AssetAdaptorBase
    {


        #region Collect Kubernetes Data

        

        /// <summary>
        /// Collects list of Kubernetes PVs for
        /// Azure Disk persistent volumes
        /// </summary>
        private async Task FetchAzureDiskPersistentVolumes(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting Azure Disk PV data for host {_config.Host}...");
            List<KubernetesAzureDiskPersistentVolume> azureDiskPersistentVolumes =
                new List<KubernetesAzureDiskPersistentVolume>();

            // The jq -c step compacts the kubectl JSON to one line before it is returned. The
            // command runs elevated, without a pseudo-terminal, with a limit of 30. It is awaited
            // outside the try block, so a failure or cancellation here reaches the caller instead
            // of the catch below.
            string response = await Connector.ExecuteCommand(
                CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                    SshCommandOptions.None, 30), progress, cancellationToken);

            // An empty or whitespace-only response skips all parsing, and the stored Azure Disk
            // list keeps whatever an earlier call left in it.
            if (!string.IsNullOrWhiteSpace(response))
            {
                try
                {
                    // A root that deserializes to null skips the loop but still reaches the
                    // assignment below. The stored list then becomes empty.
                    KubernetesPersistentVolumesRoot persistentVolumesInformation = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(response);
                    if (persistentVolumesInformation != null)
                    {
                        // Only items with a spec.azureDisk section pass. A null Items collection
                        // makes Where throw, which the catch below logs, and the stored list stays
                        // unchanged.
                        foreach (Item item in persistentVolumesInformation.Items
                                     .Where(item => item.Spec?.AzureDisk != null))
                        {
                            // Duplicates are judged against volumes already gathered in this
                            // pass. The match is on Uid, ignoring case.
                            if (azureDiskPersistentVolumes.Any(volume =>
                                    volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug,
                                    $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build AzureDiskKubernetesPersistentVolume for {item.Metadata?.Name} ...");
                            // These common fields copy PV metadata, spec and status.
                            // Null-conditional access leaves a field null when its source section
                            // is missing, and only the first listed access mode is kept. The claim
                            // fields come from spec.claimRef and stay null for an unbound volume.
                            KubernetesAzureDiskPersistentVolume volume = new KubernetesAzureDiskPersistentVolume
                            {
                                PersistentVolumeName = item.Metadata?.Name,
                                CreationTime = item.Metadata?.CreationTimestamp,
                                Uid = item.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = item.Spec?.VolumeMode,
                                Phase = item.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item.Spec?.Capacity?.Storage,
                                    StorageSizeUnit.GB, StorageSizeUnit.B),
                                StorageClassName = item.Spec?.StorageClassName,
                                ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = item.Spec?.ClaimRef?.Name,
                                PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                PvcUid = item.Spec?.ClaimRef?.Uid
                            };

                            // Every item here already passed the Where filter, so this block runs
                            // for each new volume. It sends one telemetry event and fills the
                            // disk-specific fields.
                            if (item.Spec?.AzureDisk != null)
                            {
                                // One GenericCollectionStats event per recorded volume, tagged
                                // Type=azureDisk, lets telemetry count volumes by type.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>
                                {
                                    {"Type", "azureDisk"}
                                });
                                volume.VolumeSource = "Azure Disk";
                                volume.FsType = item.Spec?.AzureDisk?.FsType;
                                volume.CachingMode = item.Spec?.AzureDisk?.CachingMode;
                                volume.ReadOnly = item.Spec?.AzureDisk?.ReadOnly;
                                volume.DiskName = item.Spec?.AzureDisk?.DiskName;
                                volume.DiskURI = item.Spec?.AzureDisk?.DiskUri;
                                volume.Kind = item.Spec?.AzureDisk?.Kind;
                            }

                            azureDiskPersistentVolumes.Add(volume);
                        }
                    }
                    Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - END Collecting Azure Disk PV information for host {_config.Host}...");
                    // The stored list is replaced, not merged, so it ends up holding only the
                    // volumes built in this pass.
                    _info.KubernetesInformation.AzureDiskPersistentVolumes = azureDiskPersistentVolumes;
                }
                catch (Exception e)
                {
                    // Parsing or building errors are logged with the host and swallowed, so
                    // collection goes on with the stored list as it was.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Azure Disk for host {_config.Host}...Exception: {e}");
                }
            }
        }

        /// <summary>
        /// Collects information for Kubernetes azure file Persistent Volume
        /// </summary>
        private async Task FetchAzureFilePersistentVolume(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting Azure File PV data for host {_config.Host}...");
            List<KubernetesAzureFilePersistentVolume> azureFilePersistentVolumes =
                new List<KubernetesAzureFilePersistentVolume>();

            // Runs the same command as the Azure Disk collector. The cluster is queried again
            // rather than sharing that earlier response.
            string response = await Connector.ExecuteCommand(
                CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                    SshCommandOptions.None, 30), progress, cancellationToken);

            // Whitespace-only output leaves the stored Azure File list untouched, as the disk path
            // does.
            if (!string.IsNullOrWhiteSpace(response))
            {
                try
                {
                    KubernetesPersistentVolumesRoot persistentVolumesInformation = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(response);
                    if (persistentVolumesInformation != null)
                    {
                        // Only items with a spec.azureFile section pass. A PV with no Azure file
                        // source never reaches the loop body.
                        foreach (Item item in persistentVolumesInformation.Items
                                     .Where(item => item.Spec?.AzureFile != null))
                        {
                            // The Uid check, ignoring case, runs only against the Azure File
                            // volumes gathered in this pass, so a Uid seen among disk volumes does
                            // not block an entry here.
                            if (azureFilePersistentVolumes.Any(volume =>
                                    volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug,
                                    $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesAzureFilePersistentVolume for {item.Metadata?.Name} ...");
                            KubernetesAzureFilePersistentVolume volume = new KubernetesAzureFilePersistentVolume
                            {
                                PersistentVolumeName = item.Metadata?.Name,
                                CreationTime = item.Metadata?.CreationTimestamp,
                                Uid = item.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = item.Spec?.VolumeMode,
                                Phase = item.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item.Spec?.Capacity?.Storage,
                                    StorageSizeUnit.GB, StorageSizeUnit.B),
                                StorageClassName = item.Spec?.StorageClassName,
                                ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = item.Spec?.ClaimRef?.Name,
                                PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                PvcUid = item.Spec?.ClaimRef?.Uid
                            };

                            // The filter above guarantees this holds, so each new volume gets an
                            // azureFile telemetry event and its share fields.
                            if (item.Spec?.AzureFile != null)
                            {
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>
                                {
                                    {"Type", "azureFile"}
                                });
                                // File-share records carry only the share name and read-only flag.
                                // The disk-only fields such as caching mode and disk URI are never
                                // set here.
                                volume.VolumeSource = "Azure File";
                                volume.ShareName = item.Spec?.AzureFile?.ShareName;
                                volume.ReadOnly = item.Spec?.AzureFile?.ReadOnly;
                            }

                            azureFilePersistentVolumes.Add(volume);
                        }
                    }
                    Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - END Collecting Azure File PV information for host {_config.Host}...");
                    // The stored file list is replaced by this pass's results. A null root reaches
                    // here with an empty list.
                    _info.KubernetesInformation.AzureFilePersistentVolumes = azureFilePersistentVolumes;
                }
                catch (Exception e)
                {
                    // Failures are logged with the host and dropped, so the earlier stored list
                    // survives an exception thrown before the assignment.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Azure File for host {_config.Host}...Exception: {e}");
                }
            }
        }

        #endregion
    }
}
