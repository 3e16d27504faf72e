/*
 * Runs kubectl over the SSH connection to list every persistent volume in the cluster as compact
 * JSON, deserializes it, and turns the volumes that carry an RBD or a ScaleIO source into typed
 * records tagged with the given cluster IP. The two methods are independent: each issues the same
 * command, keeps only its own source kind, skips volumes whose UID is already in its stored list
 * on _info.KubernetesInformation, and then adds the records it built to that property. Parse
 * failures are logged as warnings and leave the stored list as it was, while exceptions from the
 * command call itself reach the caller.
 */
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Ssh.Client;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// clusterIp is only copied onto each record; the kubectl command does not use it.
        /// </summary>
        private async Task GetK8PersistentVolumes_RbdVolume(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting RBD Volume PV data for host {_config.Host}...");
            var pvs = new List<KubernetesRbdPersistentVolume>();
            // The command is awaited outside the try block, so cancellation or connection
            // exceptions raised here propagate instead of being logged below; jq -c prints the
            // JSON on a single line.
            var pvResult = await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None | SshCommandOptions.None), progress, cancellationToken);
            // Empty or whitespace output leaves nothing to parse, and the method returns without
            // touching the stored list.
            if (!String.IsNullOrWhiteSpace(pvResult))
            {
                try
                {
                    // A literal JSON null deserializes to null and is skipped by the next check; a
                    // null Items collection makes Where throw, which lands in the catch.
                    var rootPv = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvResult);
                    if (rootPv != null)
                    {
                        // Only volumes whose spec has an rbd section pass; ScaleIO volumes are
                        // picked up by the method below.
                        foreach (var item in rootPv.Items.Where(item => item.Spec?.Rbd != null))
                        {
                            // UIDs are compared ordinally and ignoring case against records
                            // already stored, so a volume seen in an earlier pass is not built
                            // again.
                            if (_info.KubernetesInformation.RbdVolumePersistentVolumes.Any(volume => volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                            }
                            else
                            {
                                Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesRBDPersistentVolume for {item.Metadata?.Name} ...");
                                // Null-conditional reads let a missing metadata, spec, status or
                                // claimRef section produce null fields instead of an exception.
                                // AccessMode keeps only the first listed mode, or null when the
                                // list is empty or absent. Capacity is converted with gibibyte as
                                // the source unit and byte as the target, so a value of 10
                                // gibibytes corresponds to 10 × 1024³ = 10,737,418,240 bytes.
                                var pv = new KubernetesRbdPersistentVolume
                                {
                                    PersistentVolumeName = item.Metadata?.Name,
                                    CreationTime = item.Metadata?.CreationTimestamp,
                                    Uid = item.Metadata?.Uid,
                                    Cluster = clusterIp,
                                    AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                    VolumeMode = item.Spec?.VolumeMode,
                                    Phase = item.Status?.Phase,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B),
                                    StorageClassName = item.Spec?.StorageClassName,
                                    ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                    Pvc = item.Spec?.ClaimRef?.Name,
                                    PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                    PvcUid = item.Spec?.ClaimRef?.Uid
                                };

                                if (item.Spec?.Rbd != null)
                                {
                                    // One telemetry event is sent per newly built RBD volume;
                                    // volumes skipped as already scanned send none.
                                    Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType",
                                        new Dictionary<string, string> { { "Type", "rbd" } }
                                    );

                                    // The source-specific fields come from the spec's rbd block,
                                    // while VolumeSource is a fixed label.
                                    pv.VolumeSource = "RBD Volume";
                                    pv.FsType = item.Spec?.Rbd?.FsType;
                                    pv.Image = item.Spec?.Rbd?.Image;
                                    pv.Pool = item.Spec?.Rbd?.Pool;
                                    pv.ReadOnly = item.Spec?.Rbd?.ReadOnly;
                                }

                                pvs.Add(pv);
                            }
                        }
                        Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - END Collecting RBD Volume PV information for host {_config.Host}...");
                        // A new list is assigned holding the earlier records followed by those
                        // built in this pass.
                        pvs.InsertRange(0, _info.KubernetesInformation.RbdVolumePersistentVolumes);
                        _info.KubernetesInformation.RbdVolumePersistentVolumes = pvs;
                    }
                }
                catch (Exception dge)
                {
                    // The exception is swallowed after logging, so one bad payload does not stop
                    // the caller; records built before the failure are dropped because the
                    // assignment above never runs.
                    Trace.Log(LogLevel.Warning, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: RBD Volume for host {_config.Host}...Exception: {dge}");
                }
            }
        }
        
        /// <summary>
        /// Follows the same flow as the RBD method, filtering on the spec's scaleIO section and
        /// writing to ScaleIOVolumePersistentVolumes.
        /// </summary>
        private async Task GetK8PersistentVolumes_ScaleIOVolume(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting ScaleIO Volume PV data for host {_config.Host}...");
            var pvs = new List<KubernetesScaleIOPersistentVolume>();
            // Runs the same kubectl listing again rather than reusing the RBD method's output, so
            // each method makes its own round trip to the host.
            var pvResult = await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None | SshCommandOptions.None), progress, cancellationToken);
            if (!String.IsNullOrWhiteSpace(pvResult))
            {
                try
                {
                    var rootPv = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvResult);
                    if (rootPv != null)
                    {
                        // Only volumes whose spec has a scaleIO section pass this filter.
                        foreach (var item in rootPv.Items.Where(item => item.Spec?.ScaleIo != null))
                        {
                            // Same ordinal, case-insensitive UID check as for RBD, against the
                            // ScaleIO list stored on the shared information object.
                            if (_info.KubernetesInformation.ScaleIOVolumePersistentVolumes.Any(volume => volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                            }
                            else
                            {
                                Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesScaleIOPersistentVolume for {item.Metadata?.Name} ...");
                                // The common fields are filled exactly as for RBD records,
                                // including the first access mode only and the gibibyte-to-byte
                                // capacity conversion.
                                var pv = new KubernetesScaleIOPersistentVolume
                                {
                                    PersistentVolumeName = item.Metadata?.Name,
                                    CreationTime = item.Metadata?.CreationTimestamp,
                                    Uid = item.Metadata?.Uid,
                                    Cluster = clusterIp,
                                    AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                    VolumeMode = item.Spec?.VolumeMode,
                                    Phase = item.Status?.Phase,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B),
                                    StorageClassName = item.Spec?.StorageClassName,
                                    ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                    Pvc = item.Spec?.ClaimRef?.Name,
                                    PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                    PvcUid = item.Spec?.ClaimRef?.Uid
                                };
                                
                                if (item.Spec?.ScaleIo != null)
                                {
                                    // The telemetry event uses the same event and metric names as
                                    // RBD and differs only in its Type value.
                                    Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType",
                                        new Dictionary<string, string> { { "Type", "scaleIo" } }
                                    );
                                    
                                    // Gateway, protection domain, storage mode, storage pool,
                                    // system and volume name are copied from the spec's scaleIO
                                    // block.
                                    pv.VolumeSource = "ScaleIO Volume";
                                    pv.FsType = item.Spec?.ScaleIo?.FsType;
                                    pv.Gateway = item.Spec?.ScaleIo.Gateway;
                                    pv.ProtectionDomain = item.Spec?.ScaleIo.ProtectionDomain;
                                    pv.StorageMode = item.Spec?.ScaleIo.StorageMode;
                                    pv.StoragePool = item.Spec?.ScaleIo.StoragePool;
                                    pv.System = item.Spec?.ScaleIo.System;
                                    pv.VolumeName = item.Spec?.ScaleIo?.VolumeName;
                                    pv.ReadOnly = item.Spec?.ScaleIo?.ReadOnly;
                                }

                                pvs.Add(pv);
                            }
                        }
                        Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - END Collecting ScaleIO Volume PV information for host {_config.Host}...");
                        // This replaces the stored ScaleIO list with the earlier records followed
                        // by those built in this pass, matching the RBD method.
                        pvs.InsertRange(0, _info.KubernetesInformation.ScaleIOVolumePersistentVolumes);
                        _info.KubernetesInformation.ScaleIOVolumePersistentVolumes = pvs;
                    }
                }
                catch (Exception dge)
                {
                    // As with RBD, the failure is logged and swallowed, and the stored ScaleIO
                    // list stays as it was before this call.
                    Trace.Log(LogLevel.Warning, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: ScaleIO Volume for host {_config.Host}...Exception: {dge}");
                }
            }
        }
    }
}
