/*
 * Collects Kubernetes persistent volumes through the adaptor's SSH connector and stores them on
 * the shared _info.KubernetesInformation object, with one method for CephFS-backed volumes and one
 * for Cinder-backed volumes. Each method runs the same elevated kubectl query and deserializes the
 * compact JSON into KubernetesPersistentVolumesRoot. It keeps only items of its own volume source
 * and maps each one into a typed record tagged with the caller's cluster IP. Items whose UID is
 * already in the stored list are skipped, a telemetry event is sent for each new record, and the
 * built records are appended to the list on KubernetesInformation. The two methods share no state besides
 * that object, so they can run in either order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Telemetry;
using GartaTro.Ssh.Client;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        
        /// <summary>
        /// Builds KubernetesCephfsPersistentVolume records from the cluster's PV list and writes
        /// them to _info.KubernetesInformation.CephfsPersistentVolumes. clusterIp is copied
        /// unchanged into every record's Cluster field, so the caller decides how volumes are
        /// grouped per cluster.
        /// </summary>
        private async Task GetPersistentVolumeInfoCephfsAsync(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - START Collecting Cephfs PV data for host {_config.Host}...");
            var cephFsPVs = new List<KubernetesCephfsPersistentVolume>();
            // Asks for every PersistentVolume as JSON and pipes it through jq -c to compact it, so
            // the pipe needs a shell on the remote host. The output is the whole PV list, and the
            // CephFS filter is applied locally below.
            var pvInfos = await Connector.ExecuteCommand(
                CommandFactory.CreateElevatedCommand(
                    "kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                    SshCommandOptions.None), progress, cancellationToken);
            
            // Empty or whitespace output, for example when kubectl or jq is missing, skips all
            // parsing, and the stored CephFS list keeps whatever it held before.
            if (!string.IsNullOrWhiteSpace(pvInfos))
            {
                try
                {
                    // The root object is null when the output is the JSON literal null. In that
                    // case nothing is assigned and the end-of-collection log line is not written.
                    var pvResults = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvInfos);
                    if (pvResults != null)
                    {
                        // Only items with a cephfs block in their spec are kept. The UID check
                        // below ignores case, so a stored "ABC" matches an incoming "abc" and that
                        // item is not rebuilt.
                        foreach (var item in pvResults.Items.Where(x => x.Spec?.CephFs != null))
                        {
                            // Check if the object is already on the persistent volume
                            if (_info.KubernetesInformation.CephfsPersistentVolumes.Any(x =>
                                    x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Info, 
                                    $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            
                            Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - Starting to build KubernetesCephfsPersistentVolume for {item.Metadata?.Name} ...");
                            
                            // Every field goes through null-conditional access, so missing
                            // metadata, spec, status or claimRef sections give null values instead
                            // of throwing. Only the first access mode is kept, for example
                            // ReadWriteMany from ["ReadWriteMany","ReadOnlyMany"]. The capacity
                            // string such as "10Gi" is converted by
                            // KubernetesHelpers.GetSizeValueFromString with the GigaByte unit.
                            var pv = new KubernetesCephfsPersistentVolume
                            {
                                PersistentVolumeName = item.Metadata?.Name,
                                CreationTime = item.Metadata?.CreationTimestamp,
                                Uid = item.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = item.Spec?.VolumeMode,
                                Phase = item.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item.Spec?.Capacity?.Storage, StorageSizeUnit.GB),
                                StorageClassName = item.Spec?.StorageClassName,
                                ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = item.Spec?.ClaimRef?.Name,
                                PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                PvcUid = item.Spec?.ClaimRef?.Uid,
                            };

                            // One telemetry event with Type=cephFs is sent for each newly built
                            // record. Skipped duplicates send none, so the event count equals the
                            // number of records added in this pass.
                            if (item.Spec?.CephFs != null)
                            {
                                Session.Telemetry.AddEvent(
                                    "GenericCollectionStats",
                                    "K8PersistentVolumeType",
                                    new Dictionary<string, string>
                                    {
                                        { "Type", "cephFs" }
                                    });
                                
                                // The fixed "CephFs" label marks the record's source. Path and the
                                // read-only flag come straight from the cephfs block of the spec.
                                pv.VolumeSource = "CephFs";
                                pv.Path = item.Spec?.CephFs.Path;
                                pv.ReadOnly = item.Spec?.CephFs.ReadOnly;
                            }

                            cephFsPVs.Add(pv);
                        }
                      
                        Trace.Log(LogLevel.Info,
                            $"SshAdapter.Kubernetes - END Collecting CephFs PV information for host {_config.Host}...");
                        
                        // The assignment only happens when parsing succeeded and the root was
                        // non-null, so the records built in this pass are appended to the stored list.
                        _info.KubernetesInformation.CephfsPersistentVolumes =
                            _info.KubernetesInformation.CephfsPersistentVolumes.Concat(cephFsPVs).ToList();
                    }
                    
                } 
                catch (Exception ex) {
                    // Any exception from deserialization or record building ends the whole pass
                    // here. It is only logged, so the stored CephFS list stays as it was and the
                    // caller continues.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: CephFs for host {_config.Host}...Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Builds KubernetesCinderPersistentVolume records the same way as the CephFS method and
        /// writes them to _info.KubernetesInformation.CinderPersistentVolumes. It runs its own
        /// kubectl query rather than reusing the CephFS output.
        /// </summary>
        private async Task GetPersistentVolumeInfoCinderAsync(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - START Collecting Cinder PV data for host {_config.Host}...");
            var pvs = new List<KubernetesCinderPersistentVolume>();
            // This is the same elevated kubectl and jq command as the CephFS method, so each call
            // costs one more remote execution of the full PV listing.
            var pvInfos = await Connector.ExecuteCommand(
                CommandFactory.CreateElevatedCommand(
                    "kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                    SshCommandOptions.None), progress, cancellationToken);
            
            // Empty output leaves the stored Cinder list untouched and writes no error log.
            if (!string.IsNullOrWhiteSpace(pvInfos))
            {
                try
                {
                    var pvResults = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvInfos);
                    if (pvResults != null)
                    {
                        // Only items with a cinder block in their spec are kept. Duplicates are
                        // detected by a case-insensitive UID match against the stored Cinder list.
                        foreach (var item in pvResults.Items.Where(x => x.Spec?.Cinder != null))
                        {
                            // Check if the object is already on the persistent volume
                            if (_info.KubernetesInformation.CinderPersistentVolumes.Any(x =>
                                    x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Info, 
                                    $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            
                            Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - Starting to build KubernetesCinderPersistentVolume for {item.Metadata?.Name} ...");
                            
                            // The field mapping is the same as for CephFS records: nulls stand in
                            // for absent sections, the first access mode is kept, and the capacity
                            // is converted with the GigaByte unit.
                            var pv = new KubernetesCinderPersistentVolume
                            {
                                PersistentVolumeName = item.Metadata?.Name,
                                CreationTime = item.Metadata?.CreationTimestamp,
                                Uid = item.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = item.Spec?.VolumeMode,
                                Phase = item.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item.Spec?.Capacity?.Storage, StorageSizeUnit.GB),
                                StorageClassName = item.Spec?.StorageClassName,
                                ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = item.Spec?.ClaimRef?.Name,
                                PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                PvcUid = item.Spec?.ClaimRef?.Uid,
                            };

                            if (item.Spec?.Cinder != null)
                            {
                                // One Type=cinder telemetry event is sent for each new Cinder
                                // record, which keeps Cinder volumes apart from cephFs in the
                                // shared K8PersistentVolumeType event.
                                Session.Telemetry.AddEvent(
                                    "GenericCollectionStats",
                                    "K8PersistentVolumeType",
                                    new Dictionary<string, string>
                                    {
                                        { "Type", "cinder" }
                                    });
                                
                                // The fixed "Cinder" label marks the source. The filesystem type
                                // and volume ID are read from the cinder block of the spec.
                                pv.VolumeSource = "Cinder";
                                pv.FsType = item.Spec?.Cinder.FsType;
                                pv.VolumeId = item.Spec?.Cinder.VolumeId;
                                pv.ReadOnly = item.Spec?.Cinder?.ReadOnly;
                            }

                            pvs.Add(pv);
                        }
                      
                        Trace.Log(LogLevel.Info,
                            $"SshAdapter.Kubernetes - END Collecting Cinder PV information for host {_config.Host}...");
                        
                        // This pass's records are appended to the stored Cinder list only after
                        // the loop finishes without an exception.
                        _info.KubernetesInformation.CinderPersistentVolumes =
                            _info.KubernetesInformation.CinderPersistentVolumes.Concat(pvs).ToList();
                    }
                    
                } 
                catch (Exception ex) {
                    // Parse or mapping failures are logged with the host name and full exception
                    // text. The method then returns normally with the stored Cinder list
                    // unchanged.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Cinder for host {_config.Host}...Exception: {ex}");
                }
            }
        }
        
    }
}
