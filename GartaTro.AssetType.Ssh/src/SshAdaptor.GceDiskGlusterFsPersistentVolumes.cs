/*
 * Gathers Kubernetes persistent volumes over the remote shell, with one method for Google cloud
 * disk volumes and one for GlusterFS volumes. Each method runs an elevated kubectl query for every
 * persistent volume as compact JSON, deserializes it, and keeps only items whose spec carries its
 * own source block. It maps each kept item into a record tagged with the given cluster address and
 * skips any item whose UID is already in the shared _info.KubernetesInformation list. It then
 * appends the records built in this call to that list and sends one telemetry event per kept
 * volume. Empty output does nothing, and a parse or mapping failure is logged and leaves the
 * stored list as it was.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Telemetry;
using GartaTro.Ssh.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        #region Kubernetes

        /// <summary>
        /// Builds GCE disk volume records for the cluster at clusterIp and stores them in
        /// _info.KubernetesInformation.GceDiskPersistentVolumes. The call can safely run more than
        /// once, because volumes whose UID is already stored are skipped.
        /// </summary>
        async Task AddHostLevelGceDiskPersistentVolumesAsync(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug,
                $"SshAdapter.Kubernetes - START Collecting GCE Disk PV data for host {_config.Host}...");

            // Collects only this call's new records, so nothing changes in the stored list until
            // the parse and the mapping have both finished.
            var hostGceDiskPersistentVolumes = new List<KubernetesGceDiskPersistentVolume>();
            // jq -c compacts the kubectl JSON output into a single line before it is deserialized.
            // The GlusterFS method runs this same command separately rather than sharing its
            // output.
            var globalPvsResultGceDisk = await Connector.ExecuteCommand(
                CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None, 30),
                progress,
                cancellationToken
            );
            // Blank or whitespace output, such as when kubectl returned nothing, skips parsing
            // entirely and leaves the stored list untouched.
            if (!string.IsNullOrWhiteSpace(globalPvsResultGceDisk))
            {
                try
                {
                    // Any exception from here on, including a null Items collection or a stored
                    // volume with a null Uid in the comparison below, lands in the catch block, so
                    // the assignment at the end never runs.
                    var globalPvsInfoGceDisk = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(globalPvsResultGceDisk);
                    if (globalPvsInfoGceDisk != null)
                    {
                        // The filter means every later item has a non-null GcePersistentDisk
                        // block, so the type check below always holds for it.
                        var items = globalPvsInfoGceDisk.Items.Where(item => item.Spec?.GcePersistentDisk != null);
                        foreach (var item in items)
                        {
                            // The UID match ignores case. For example, a stored UID "ABC-1" causes
                            // an incoming item with UID "abc-1" to be skipped.
                            if (_info.KubernetesInformation.GceDiskPersistentVolumes.Any(volume => volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug,
                                    $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            Trace.Log(LogLevel.Debug,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesGceDiskPersistentVolume for {item.Metadata?.Name} ...");
                            // Every field uses null-conditional access, so a missing metadata,
                            // spec, status or claimRef block leaves that field null instead of
                            // throwing. Only the first access mode is kept.
                            var gceDiskPval = new KubernetesGceDiskPersistentVolume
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
                                PvcUid = item.Spec?.ClaimRef?.Uid,
                            };
                            //Type
                            if (item.Spec?.GcePersistentDisk != null)
                            {
                                // Sends one telemetry event per newly recorded volume, not one per
                                // scan.
                                Session.Telemetry.AddEvent(eventName: "GenericCollectionStats", parameters: new Dictionary<string, string>
                                {
                                    { "Type", "gce" },
                                }, message: "K8PersistentVolumeType");
                                // VolumeSource is set to a fixed display label; the other values
                                // in this block are copied from the gcePersistentDisk section of
                                // the spec.
                                gceDiskPval.VolumeSource = "GCE Disk";
                                gceDiskPval.FsType = item.Spec?.GcePersistentDisk?.FsType;
                                gceDiskPval.PdName = item.Spec?.GcePersistentDisk?.PdName;
                                gceDiskPval.Partition = item.Spec?.GcePersistentDisk?.Partition;
                                gceDiskPval.ReadOnly = item.Spec?.GcePersistentDisk?.ReadOnly;
                            }
                            hostGceDiskPersistentVolumes.Add(gceDiskPval);
                        }

                        Trace.Log(LogLevel.Debug,
                            $"SshAdapter.Kubernetes - END Collecting GCE Disk PV information for host {_config.Host}...");
                        // This assignment runs only after the whole loop succeeds, and it appends
                        // the records built in this call to the stored list.
                        _info.KubernetesInformation.GceDiskPersistentVolumes = _info.KubernetesInformation.GceDiskPersistentVolumes.Concat(hostGceDiskPersistentVolumes).ToList();
                    }
                }
                catch (Exception e)
                {
                    // The error is logged and not rethrown, so a failure here does not stop the
                    // caller from collecting other data.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: GCE Disk for host {_config.Host}...Exception: {e}");
                }
            }
        }

        /// <summary>
        /// Works the same way as the GCE disk method, but filters on the glusterfs source and
        /// stores its records in GlusterFsVolumePersistentVolumes.
        /// </summary>
        async Task AddHostLevelGlusterFsPersistentVolumesAsync(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug,
                $"SshAdapter.Kubernetes - START Collecting GlusterFs PV data for host {_config.Host}...");

            var hostGlusterFsVolumePersistentVolumes = new List<KubernetesGlusterFsVolumePersistentVolume>();
            // This issues a second kubectl call that returns the same unfiltered list of all
            // persistent volumes; the selection by type happens only after deserialization.
            var globalPvsResultGlusterFs = await Connector.ExecuteCommand(
                CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None, 30),
                progress,
                cancellationToken
            );
            if (!string.IsNullOrWhiteSpace(globalPvsResultGlusterFs))
            {
                try
                {
                    var globalPvsInfoGlusterFs = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(globalPvsResultGlusterFs);
                    if (globalPvsInfoGlusterFs != null)
                    {
                        // Items without a GlusterFs block are dropped here, which is why the later
                        // reads of GlusterFs.Path and ReadOnly do not need null-conditional access
                        // on GlusterFs itself.
                        var items = globalPvsInfoGlusterFs.Items.Where(item => item.Spec?.GlusterFs != null);
                        foreach (var item in items)
                        {
                            // The duplicate check compares case-insensitively against the volumes
                            // already stored on the shared info object, so a volume seen on an
                            // earlier run is logged and skipped.
                            if (_info.KubernetesInformation.GlusterFsVolumePersistentVolumes.Any(volume => volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug,
                                    $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            Trace.Log(LogLevel.Debug,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesGlusterFsVolumePersistentVolume for {item.Metadata?.Name} ...");
                            // The shared fields are mapped exactly as for GCE disks, including the
                            // capacity conversion, which passes the storage string with the
                            // Gibibytes and Byte units.
                            var glusterFsVolumePval = new KubernetesGlusterFsVolumePersistentVolume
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
                                PvcUid = item.Spec?.ClaimRef?.Uid,
                            };
                            //Type
                            if (item.Spec?.GlusterFs != null)
                            {
                                // Uses the same event name and prefix as the GCE disk method, and
                                // only the Type parameter tells the two volume sources apart.
                                Session.Telemetry.AddEvent(eventName: "GenericCollectionStats", parameters: new Dictionary<string, string>
                                {
                                    { "Type", "glusterFs" },
                                }, message: "K8PersistentVolumeType");
                                glusterFsVolumePval.VolumeSource = "GlusterFs";
                                glusterFsVolumePval.Path = item.Spec?.GlusterFs.Path;
                                glusterFsVolumePval.ReadOnly = item.Spec?.GlusterFs.ReadOnly;
                            }
                            hostGlusterFsVolumePersistentVolumes.Add(glusterFsVolumePval);
                        }
                        Trace.Log(LogLevel.Debug,
                            $"SshAdapter.Kubernetes - END Collecting GlusterFs PV information for host {_config.Host}...");
                        // The stored list is extended only when deserialization produced a root
                        // object and every item was mapped without throwing.
                        _info.KubernetesInformation.GlusterFsVolumePersistentVolumes = _info.KubernetesInformation.GlusterFsVolumePersistentVolumes.Concat(hostGlusterFsVolumePersistentVolumes).ToList();
                    }
                }
                catch (Exception e)
                {
                    // Logs the whole exception together with the host so the failure can be
                    // traced, and then returns normally.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: GlusterFs for host {_config.Host}...Exception: {e}");
                }
            }
        }
        #endregion
    }
}
