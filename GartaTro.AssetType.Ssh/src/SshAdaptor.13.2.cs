/*
 * Collects Kubernetes persistent volumes of three backing types (RBD, ScaleIO and StorageOs) from
 * a host over SSH, with one method per type that all follow the same pattern. Each method runs the
 * same kubectl query with its output compacted by jq and deserializes the JSON into
 * KubernetesPersistentVolumesRoot. It then keeps only the items whose spec carries its own volume
 * source and builds one typed record per item. Items whose Uid already sits in the matching list
 * on _info.KubernetesInformation are skipped, and new records are appended to that list. The
 * methods share only _info, _config, Connector and Session, and they need no fixed call order
 * among themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.AssetType.Ssh.Models.SSH;
using GartaTro.Collector.Common.Discovery.DataModels;
using GartaTro.Collector.Common.Utilities;
using GartaTro.AssetType.Ssh.DataModel.Generic;
using GartaTro.Collector.Next;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.NameSpaces;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PodInformation;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.StorageClassInformation;
using GartaTro.AssetType.Ssh.DataModel.Openshift.Replication;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Contracts.Collection;
using GartaTro.Collector.Common.Enum;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using Items = GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods.Items;
using Item = GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes.Item;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Roles;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Gathers RBD-backed volumes into _info.KubernetesInformation.RbdVolumePersistentVolumes,
        /// tagging each record with clusterIp. That list must already exist, because Any and Concat
        /// run on it inside the try below, so a null list ends in the catch.
        /// </summary>
        private async Task CollectRBDVolumePVInformation(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - START Collecting RBD Volume PV data for host {_config.Host}...");
            // Holds only the records built in this pass; they reach the stored list at the end.
            var pvs = new List<KubernetesRbdPersistentVolume>();

            // Lists every PersistentVolume as JSON, and jq -c reduces it to a single compact line.
            // The query runs with SshExecOptions.Optional, and the remaining arguments are passed
            // as given.
            var cmdResponse = await  Connector.ExecuteCommand(
                @"kubectl get PersistentVolume --all-namespaces -o json | jq -c",progress,
                cancellationToken,SshExecOptions.Optional,30);

            // An empty or whitespace-only response skips all parsing and logging, so the stored
            // list keeps whatever earlier passes put there.
            if (!string.IsNullOrWhiteSpace(cmdResponse))
            {

                try
                {
                    // Any failure from here to the final assignment lands in the catch, so a pass
                    // either stores all of its new records or none of them.
                    var rootKubernetes =JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(cmdResponse);

                    if (rootKubernetes != null)
                    {
                        // Items without a Spec or without an rbd source are dropped here, so the
                        // other volume types are left to their own methods.
                        var sourcesofType = rootKubernetes.Items.Where(x => x.Spec?.Rbd != null);
                        foreach (var source in sourcesofType)
                        {
                            // Uids are compared without regard to case against the records stored
                            // by earlier passes only. Records built earlier in this same loop are
                            // not checked, so two items with one Uid in a single response both get
                            // added.
                            if (_info.KubernetesInformation.RbdVolumePersistentVolumes.Any(x =>x.Uid.Equals(source.Metadata?.Uid,StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            
                            Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - Starting to build KubernetesRBDPersistentVolume for {source.Metadata?.Name} ...");
                            // Fills in the fields every volume type shares. AccessMode keeps only
                            // the first listed access mode, and Pvc, PvcNameSpace and PvcUid stay
                            // null when the volume has no claim reference.
                            var pvObj = new KubernetesRbdPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,                                
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage, StorageSizeUnit.GiB,StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };
                            // Every item reaching this point passed the rbd filter, so each record
                            // built adds one telemetry event with Type set to rbd.
                            if (source.Spec?.Rbd != null)
                            {
                                //counter
                                Session.Telemetry.AddEvent(
                                    "GenericCollectionStats",
                                    "K8PersistentVolumeType", new Dictionary<string, string>
                                    {
                                        {"Type", "rbd"}
                                    });
                                // VolumeSource is a fixed label that records which backing type
                                // produced this record.
                                pvObj.VolumeSource = "RBD Volume";
                                pvObj.FsType = source.Spec?.Rbd?.FsType;
                                pvObj.Image = source.Spec?.Rbd?.Image;
                                pvObj.Pool = source.Spec?.Rbd?.Pool;
                                pvObj.ReadOnly = source.Spec?.Rbd?.ReadOnly;
                            }
                            // The record is added even if one of the fields above came out null.
                            pvs.Add(pvObj);
                        }
                        Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - END Collecting RBD Volume PV information for host {_config.Host}...");
                        // The list built in this pass is appended to the stored one.
                        _info.KubernetesInformation.RbdVolumePersistentVolumes = _info.KubernetesInformation.RbdVolumePersistentVolumes.Concat(pvs).ToList();
                    }
                }
                catch (Exception e)
                {
                    
                    // The exception is logged with the host name and then swallowed, so the caller
                    // carries on and the stored list stays as it was before this pass.
                    Trace.Log(LogLevel.Error,$"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: RBD Volume for host {_config.Host}...Exception: {e}");
                }
            }
        }
        
        /// <summary>
        /// Gathers ScaleIO-backed volumes into
        /// _info.KubernetesInformation.ScaleIOVolumePersistentVolumes, following the same steps as
        /// the RBD method but reading the ScaleIo part of the spec.
        /// </summary>
        private async Task CollectScaleIOVolumePVInformation(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - START Collecting ScaleIO Volume PV data for host {_config.Host}...");
            // Holds only the ScaleIO records built in this pass.
            var pvs = new List<KubernetesScaleIOPersistentVolume>();

            // Runs the same query as the other two methods, so each method fetches and parses the
            // full volume list on its own.
            var cmdResponse = await  Connector.ExecuteCommand(
                @"kubectl get PersistentVolume --all-namespaces -o json | jq -c",progress,
                cancellationToken,SshExecOptions.Optional,30);

            // An empty or whitespace-only response leaves the stored ScaleIO list untouched.
            if (!string.IsNullOrWhiteSpace(cmdResponse))
            {

                try
                {
                    var rootKubernetes =JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(cmdResponse);

                    if (rootKubernetes != null)
                    {
                        // Only items whose spec has a ScaleIo section are kept.
                        var sourcesofType = rootKubernetes.Items.Where(x => x.Spec?.ScaleIo != null);
                        foreach (var source in sourcesofType)
                        {
                            // Skips volumes whose Uid, compared without regard to case, is already
                            // stored from an earlier pass.
                            if (_info.KubernetesInformation.ScaleIOVolumePersistentVolumes.Any(x =>x.Uid.Equals(source.Metadata?.Uid,StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            
                            Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - Starting to build KubernetesScaleIOPersistentVolume for {source.Metadata?.Name} ...");
                            // Shared fields are filled in exactly as in the RBD method, including
                            // the first-access-mode rule and the GiB-to-Bytes capacity call.
                            var pvObj = new KubernetesScaleIOPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,                                
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage, StorageSizeUnit.GiB,StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };
                            // Reaching this block means ScaleIo is non-null, which is why the
                            // lines below read some of its members without a null check. Each
                            // record adds one telemetry event with Type set to scaleIo.
                            if (source.Spec?.ScaleIo != null)
                            {
                                //counter
                                Session.Telemetry.AddEvent(
                                    "GenericCollectionStats",
                                    "K8PersistentVolumeType", new Dictionary<string, string>
                                    {
                                        {"Type", "scaleIo"}
                                    });
                                pvObj.VolumeSource = "ScaleIO Volume";
                                pvObj.FsType = source.Spec?.ScaleIo?.FsType;
                                // Copies the gateway, protection domain, storage mode, storage
                                // pool and system as they appear in the spec.
                                pvObj.Gateway = source.Spec?.ScaleIo.Gateway;
                                pvObj.ProtectionDomain = source.Spec?.ScaleIo.ProtectionDomain;
                                pvObj.StorageMode = source.Spec?.ScaleIo.StorageMode;
                                pvObj.StoragePool = source.Spec?.ScaleIo.StoragePool;
                                pvObj.System = source.Spec?.ScaleIo.System;
                                pvObj.VolumeName = source.Spec?.ScaleIo?.VolumeName;
                                pvObj.ReadOnly = source.Spec?.ScaleIo?.ReadOnly;
                            }
                            // Collects the record for the append at the end of the pass.
                            pvs.Add(pvObj);
                        }
                        Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - END Collecting ScaleIO Volume PV information for host {_config.Host}...");
                        // The list from this pass is appended to the stored one.
                        _info.KubernetesInformation.ScaleIOVolumePersistentVolumes = _info.KubernetesInformation.ScaleIOVolumePersistentVolumes.Concat(pvs).ToList();
                    }
                }
                catch (Exception e)
                {
                    
                    // Logs and swallows the failure, so nothing from this pass is stored.
                    Trace.Log(LogLevel.Error,$"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: ScaleIO Volume for host {_config.Host}...Exception: {e}");
                }
            }
        }
        /// <summary>
        /// Gathers StorageOs-backed volumes into
        /// _info.KubernetesInformation.StorageOsVolumePersistentVolumes, following the same steps
        /// and dedup rule as the two methods above.
        /// </summary>
        private async Task CollectStorageOsVolumePVInformation(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - START Collecting StorageOs Volume PV data for host {_config.Host}...");
            // Holds only the StorageOs records built in this pass.
            var pvs = new List<KubernetesStorageOsPersistentVolume>();

            // Runs the same volume query as the other two methods.
            var cmdResponse = await  Connector.ExecuteCommand(
                @"kubectl get PersistentVolume --all-namespaces -o json | jq -c",progress,
                cancellationToken,SshExecOptions.Optional,30);

            // An empty or whitespace-only response leaves the stored StorageOs list as it is.
            if (!string.IsNullOrWhiteSpace(cmdResponse))
            {

                try
                {
                    var rootKubernetes =JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(cmdResponse);

                    if (rootKubernetes != null)
                    {
                        // Only items whose spec has a StorageOs section go on to be built.
                        var sourcesofType = rootKubernetes.Items.Where(x => x.Spec?.StorageOs != null);
                        foreach (var source in sourcesofType)
                        {
                            // A volume already stored under the same Uid, compared without regard
                            // to case, is skipped and only logged.
                            if (_info.KubernetesInformation.StorageOsVolumePersistentVolumes.Any(x =>x.Uid.Equals(source.Metadata?.Uid,StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            
                            Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - Starting to build KubernetesStorageOsPersistentVolume for {source.Metadata?.Name} ...");
                            // Shared fields are filled in the same way as in the other two
                            // methods.
                            var pvObj = new KubernetesStorageOsPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,                                
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage, StorageSizeUnit.GiB,StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };
                            // This telemetry event takes its event type, metric name and dimension
                            // key from GenericCollectionStatsConstants instead of string literals,
                            // and the dimension value is StorageOs.
                            if (source.Spec?.StorageOs != null)
                            {
                                //counter
                                Session.Telemetry.AddEvent(
                                    GenericCollectionStatsConstants.EventType,
                                    GenericCollectionStatsConstants.K8PersistentVolumeType, new Dictionary<string, string>
                                    {
                                        {GenericCollectionStatsConstants.DimensionType, "StorageOs"}
                                    });
                                // Copies the StorageOs API version, namespace and volume name.
                                // StorageOs is non-null inside this block because of the check
                                // above.
                                pvObj.VolumeSource = "StorageOs Volume";
                                pvObj.FsType = source.Spec?.StorageOs?.FsType;
                                pvObj.ApiVersion = source.Spec?.StorageOs.ApiVersion;
                                pvObj.StorageOsNameSpace = source.Spec?.StorageOs.StorageOsNameSpace;
                                pvObj.StorageOsVolumeName = source.Spec?.StorageOs.StorageOsVolumeName;
                                pvObj.ReadOnly = source.Spec?.StorageOs?.ReadOnly;
                            }
                            // Adds the record to this pass's list.
                            pvs.Add(pvObj);
                        }
                        Trace.Log(LogLevel.Debug,$"SshAdapter.Kubernetes - END Collecting StorageOs Volume PV information for host {_config.Host}...");
                        // The list built here is appended to the stored one.
                        _info.KubernetesInformation.StorageOsVolumePersistentVolumes = _info.KubernetesInformation.StorageOsVolumePersistentVolumes.Concat(pvs).ToList();
                    }
                }
                catch (Exception e)
                {
                    
                    // Logs and swallows the failure, so the stored StorageOs list stays as it was
                    // before this pass.
                    Trace.Log(LogLevel.Error,$"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: StorageOs Volume for host {_config.Host}...Exception: {e}");
                }
            }
        }
    }
}
