/*
 * Part of SshAdaptor that gathers Kubernetes persistent volumes over SSH for three volume sources:
 * NFS, Photon persistent disk and Azure disk. Each collector runs `kubectl get PersistentVolume`
 * through Connector and parses the compacted JSON into KubernetesPersistentVolumesRoot. It keeps
 * only the items of its own source type and maps each one to a model tagged with the caller's
 * clusterIp. It then appends the new models to its own list on the shared
 * _info.KubernetesInformation. The collectors share no state with each other apart from _info, so
 * they can run in any order. Each skips Uids already recorded, so calling one again does not add
 * the same volume twice. Any parse or mapping exception is logged, and that collector's list stays
 * as it was.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.Common;
using GartaTro.AssetType.Ssh.DataModel.Docker;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Common;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Events;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumeStateHa;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumeStateHcx;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumeStateNfs;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumeStatePhotonPd;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Providers;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Services;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.StorageClasses;
using GartaTro.AssetType.Ssh.DataModel.Oem;
using GartaTro.AssetType.Ssh.DataModel.Redfish;
using GartaTro.AssetType.Ssh.DataModel.Toolkit;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using LogLevel = GartaTro.Collector.Common.Interfaces.LogLevel;

namespace GartaTro.AssetType.Ssh
{
    // Registers the adaptor under system type SSH. The JSON names the config class, two gather
    // types (config, and command with SshCommandWrapper options) and three query types (command
    // returning a string, inventory returning SshInformation, performance returning
    // GPUPerformanceHistory). Every type reference carries ProjectVersionInfo.AssemblyVersion, so
    // the strings follow the built assembly version.
    [AdaptorConfig("SSH", // system type
                   "GartaTro.AssetType.Ssh",          // machineId
                   "GartaTro Collector asset type collector implementation for Ssh",
                   default(AdaptorFlag),                // hints: no special flags
                   null,
                   @"{'ConfigClass':'GartaTro.AssetType.Ssh.Configuration.SshConfig, GartaTro.AssetType.Ssh, Version=" + ProjectVersionInfo.AssemblyVersion + @"', 
                       'GatherTypes':[{'GatherType':'config', 'OptionsClass': null},
                                      {'GatherType':'command', 'OptionsClass': 'GartaTro.AssetType.Ssh.Models.SshCommandWrapper, GartaTro.AssetType.Ssh, Version=" + ProjectVersionInfo.AssemblyVersion + @"'}],
                       'QueryTypes':[{'QueryType':'command', 
                                      'OptionsClass': 'GartaTro.AssetType.Ssh.Models.SshCommandWrapper, GartaTro.AssetType.Ssh, Version=" + ProjectVersionInfo.AssemblyVersion + @"',
                                      'ResultClass': 'System.String'},
                                      {'QueryType':'inventory', 
                                       'OptionsClass': null,
                                      'ResultClass': 'GartaTro.AssetType.Ssh.DataModel.SshInformation, GartaTro.AssetType.Ssh.DataModel, Version=" + ProjectVersionInfo.AssemblyVersion + @"'},
                                      {'QueryType':'performance', 
                                       'OptionsClass': 'GartaTro.AssetType.Ssh.DataModel.GPU.SshPerformanceOptions, GartaTro.AssetType.Ssh.DataModel, Version=" + ProjectVersionInfo.AssemblyVersion + @"',
                                      'ResultClass': 'GartaTro.AssetType.Ssh.DataModel.GPU.GPUPerformanceHistory, GartaTro.AssetType.Ssh.DataModel, Version=" + ProjectVersionInfo.AssemblyVersion + @"'}]}" // no additional options
                  )]
    public partial class SshAdaptor : AssetAdaptorBase
    {
        // Builds the NFS list from every persistent volume whose spec has an nfs section. Volumes
        // whose Uid is already in NfsPersistentVolumes are skipped. The collected list is then
        // appended to the property. On empty output or any exception, the property keeps its previous
        // value.
        private async Task CollectNfsPersistentVolumes(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Info,
             $"SshAdapter.Kubernetes - START Collecting NFS PV data for host {_config.Host}...");

            // Holds only the volumes first seen in this call. The existing list is replaced by the
            // concatenation at the end, never modified in place.
            var nfsPv = new List<KubernetesNfsPersistentVolume>();

            //List Persistent Volumes
            string output =
                await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                    progress, cancellationToken, SshExecOptions.Optional,30);
            
            // An empty or whitespace reply from the optional command skips parsing entirely, so
            // NfsPersistentVolumes is left untouched.
            if (!string.IsNullOrWhiteSpace(output))
            {
                try
                {
                    // Malformed JSON throws here and goes to the catch below, which discards the
                    // whole batch instead of keeping part of it.
                    var persistentVolumes =
                        JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(output);

                    if (persistentVolumes != null)
                    {
                        // Items is used without a null check, so a root with no items array throws
                        // and ends in the catch.
                        foreach (var source in persistentVolumes.Items.Where(x => x.Spec?.Nfs != null))
                        {
                            // The Uid match is case-insensitive and checked only against volumes
                            // recorded before this call. Two items with the same Uid in one reply
                            // would both be added. NfsPersistentVolumes must already be a non-null
                            // list, because Any on null throws and is caught here.
                            if (_info.KubernetesInformation.NfsPersistentVolumes.Any(x =>
                                    x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Info,
                                    $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Info,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesNfsPersistentVolume for {source.Metadata?.Name} ...");

                            // CreationTime reads Metadata without a null-conditional. An item with
                            // no metadata throws, and the catch abandons every NFS volume gathered
                            // so far in this call.
                            var model = new KubernetesNfsPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                    source?.Spec?.Capacity?.Storage,
                                    StorageSizeUnit.MemorySize, StorageSizeUnit.Bytes),
                                // NFS
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid,
                            };

                            // The Where filter above already requires Spec.Nfs, so this branch
                            // runs for every model built. Each NFS volume therefore sends exactly
                            // one telemetry event and gets its NFS-specific fields.
                            if (source.Spec?.Nfs != null)
                            {
                                Session.Telemetry.AddEvent(
                                    "GenericCollectionStats",
                                    "K8PersistentVolumeType",
                                    new Dictionary<string, string>()
                                    {
                                        {"Type", "nfs"}
                                    }
                                );

                                model.VolumeSource = "NFS";
                                model.FsType = source.Spec?.Nfs?.FsType;
                                model.Server = source.Spec?.Nfs?.Server;
                                model.ReadOnly = source.Spec?.Nfs?.ReadOnly;
                            }

                            // Skipped items never reach this point, so the telemetry count matches
                            // the number of volumes appended.
                            nfsPv.Add(model);
                        }

                        Trace.Log(LogLevel.Info,
                            $"SshAdapter.Kubernetes - END Collecting NFS PV information for host {_config.Host}...");

                        // Appends the volumes built in this run to those already recorded, and only
                        // when the JSON parsed to a non-null root.
                        _info.KubernetesInformation.NfsPersistentVolumes =
                            _info.KubernetesInformation.NfsPersistentVolumes.Concat(nfsPv).ToList();
                    }
                }
                catch (Exception e)
                {
                    // The exception text includes the host, and the method returns normally, so a
                    // failed NFS parse never stops the callers from running the other collectors.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: NFS for host {_config.Host}...Exception: {e}");
                }
            }
        }

        // Same flow as the NFS collector, filtered on photonPersistentDisk instead. It has its own
        // dedupe by Uid and appends to PhotonPdVolumePersistentVolumes only on a successful parse.
        private async Task CollectPhotonPDPersistentVolumes(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Info,
             $"SshAdapter.Kubernetes - START Collecting Photon Persistent Disk PV data for host {_config.Host}...");

            // Collects only Photon disks found in this call, merged into the recorded list after
            // the loop.
            var photonPdPv = new List<KubernetesPhotonPdPersistentVolume>();

            //List Persistent Volumes
            string output =
                await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                    progress, cancellationToken, SshExecOptions.Optional, 30);
            
            if (!string.IsNullOrWhiteSpace(output))
            {
                try
                {
                    var persistentVolumes =
                        JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(output);

                    if (persistentVolumes != null)
                    {
                        // Same filtering as the NFS pass, but on photonPersistentDisk. A volume
                        // with both sections set would appear in both lists.
                        foreach (var source in persistentVolumes.Items.Where(x => x.Spec?.PhotonPersistentDisk != null))
                        {
                            // The check is against previously recorded Photon volumes only. As
                            // with NFS, the target list must be initialised beforehand, and a
                            // stored null Uid would throw into the catch.
                            if (_info.KubernetesInformation.PhotonPdVolumePersistentVolumes.Any(x =>
                                    x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Info,
                                    $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Info,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesPhotonPdPersistentVolume for {source.Metadata?.Name} ...");

                            // The common fields match the NFS model. An item without metadata
                            // throws on CreationTime and discards this call's Photon results.
                            var model = new KubernetesPhotonPdPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                    source?.Spec?.Capacity?.Storage,
                                    StorageSizeUnit.MemorySize, StorageSizeUnit.Bytes),
                                // Photon Persistent Disk
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid,
                            };

                            // This branch is always taken because of the filter. It sets
                            // VolumeSource, FsType and PdId and records a photonPd telemetry event
                            // per volume.
                            if (source.Spec?.PhotonPersistentDisk != null)
                            {
                                Session.Telemetry.AddEvent(
                                    "GenericCollectionStats",
                                    "K8PersistentVolumeType",
                                    new Dictionary<string, string>()
                                    {
                                        {"Type", "photonPd"}
                                    }
                                );

                                model.VolumeSource = "Photon Persistent Disk";
                                model.FsType = source.Spec?.PhotonPersistentDisk?.FsType;
                                model.PdId = source.Spec?.PhotonPersistentDisk?.PdId;
                            }

                            // A model is added only after every field mapping above has succeeded.
                            photonPdPv.Add(model);
                        }

                        Trace.Log(LogLevel.Info,
                            $"SshAdapter.Kubernetes - END Collecting Photon Persistent Disk PV information for host {_config.Host}...");

                        // The volumes built in this run are added to those already recorded.
                        _info.KubernetesInformation.PhotonPdVolumePersistentVolumes =
                            _info.KubernetesInformation.PhotonPdVolumePersistentVolumes.Concat(photonPdPv).ToList();
                    }
                }
                catch (Exception e)
                {
                    // Logging and returning keeps a Photon parse failure from affecting the NFS or
                    // Azure collections.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Photon Persistent Disk for host {_config.Host}...Exception: {e}");
                }
            }
        }

        // Repeats the NFS flow for items with an azureDisk section, appending to
        // AzureDiskVolumePersistentVolumes. It also derives a storage account name from the disk
        // URI. Unlike the other two collectors, the list assignment sits outside the null-root
        // check, but with a null root it only re-assigns the unchanged list.
        private async Task CollectAzureDiskPersistentVolumes(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Info,
                $"SshAdapter.Kubernetes - START Collecting Azure Disk PV data for host {_config.Host}...");

            // Gathers this call's Azure disks before they are concatenated onto the recorded list
            // inside the try.
            var azureDiskPv = new List<KubernetesAzureDiskPersistentVolume>();

            //List Persistent Volumes
            string output =
                await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                    progress, cancellationToken, SshExecOptions.Optional, 30);
            
            // No output means no log of the end step and no change to the Azure list.
            if (!string.IsNullOrWhiteSpace(output))
            {
                try
                {
                    // A deserialisation error lands in the catch and skips the assignment below,
                    // so the recorded list stays as before.
                    var persistentVolumes =
                        JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(output);

                    // This if has no braces, so only the foreach depends on it. The end log and
                    // the concatenation run for a null root as well.
                    if (persistentVolumes != null)
                        foreach (var source in persistentVolumes.Items.Where(x => x.Spec?.AzureDisk != null))
                        {
                            // The Uid match is case-insensitive and covers only volumes recorded
                            // before this call. Duplicates within one kubectl reply are not
                            // filtered.
                            if (_info.KubernetesInformation.AzureDiskVolumePersistentVolumes.Any(x =>
                                    x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Info,
                                    $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Info,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesAzureDiskPersistentVolume for {source.Metadata?.Name} ...");

                            var model = new KubernetesAzureDiskPersistentVolume()
                            {
                                AzureDiskName = source.Spec?.AzureDisk?.DiskName,
                                CachingMode = source.Spec?.AzureDisk?.CachingMode,
                                CreationTime = source.Metadata.CreationTimestamp,
                                FsType = source.Spec?.AzureDisk?.FsType,
                                Kind = source.Spec?.AzureDisk?.Kind,
                                ReadOnly = source.Spec?.AzureDisk?.ReadOnly,
                                StorageAccountName = source.Spec?.AzureDisk?.DataDiskUri?.Split(new[] {"//"},
                                    StringSplitOptions.RemoveEmptyEntries)[1].Split(new[] {"."},
                                    StringSplitOptions.RemoveEmptyEntries)[0],
                                StorageClassName = source.Spec?.StorageClassName,
                                PersistentVolumeName = source.Metadata?.Name,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,
                                Phase = source.Status?.Phase,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                    source?.Spec?.Capacity?.Storage,
                                    StorageSizeUnit.MemorySize, StorageSizeUnit.Bytes),
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                VolumeMode = source.Spec?.VolumeMode,
                            };

                            // Always true given the filter, so every Azure volume records one
                            // azureDisk telemetry event. No further fields are set here.
                            if (source.Spec?.AzureDisk != null)
                            {
                                Session.Telemetry.AddEvent(
                                    "GenericCollectionStats",
                                    "K8PersistentVolumeType",
                                    new Dictionary<string, string>()
                                    {
                                        {"Type", "azureDisk"}
                                    }
                                );
                            }

                            // Reached only when every mapping for this item, including the URI
                            // split, has succeeded.
                            azureDiskPv.Add(model);
                        }

                    // Written even when the root was null, since it sits after the unbraced if.
                    Trace.Log(LogLevel.Info,
                        $"SshAdapter.Kubernetes - END Collecting Azure Disk PV information for host {_config.Host}...");

                    // The list is assigned after the try-block null check, so this runs even when
                    // deserialization returned null. In that case nothing is added to the recorded list.
                    _info.KubernetesInformation.AzureDiskVolumePersistentVolumes =
                        _info.KubernetesInformation.AzureDiskVolumePersistentVolumes.Concat(azureDiskPv).ToList();
                }
                catch (Exception e)
                {
                    // The exception is logged with the host and then swallowed. The caller
                    // continues, and the Azure list keeps its previous contents.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Azure Disk for host {_config.Host}...Exception: {e}");
                }
            }
        }
    }
}
