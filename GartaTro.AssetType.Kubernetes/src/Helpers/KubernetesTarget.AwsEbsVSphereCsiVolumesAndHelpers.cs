/*
 * Turns parsed Kubernetes PersistentVolume items into inventory records for three volume kinds:
 * AWS EBS, vSphere and CSI. Each collector skips items whose Uid the matching inventory list
 * already holds, builds the shared fields through GetPersistentVolume, and fills the kind-specific
 * fields from the spec block when that block is present. It then replaces the inventory list with
 * the old entries followed by the new ones. Each collector catches any exception, logs it and
 * leaves its list as it was. CheckGetAsyncOutput lets callers test an API response, and when the
 * response is empty it records a warning in the shared inventory status and message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.DataModel;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Kubernetes.DataModel.Helpers;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Kubernetes.Helpers
{
    public partial class KubernetesTarget
    {
        /// <summary>
        /// Builds AWS EBS volume records from the listed PV items and appends them to the AWS EBS
        /// inventory list. The progress and cancellation arguments are not read here.
        /// </summary>
        private void GetKubernetesAwsEbsPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Null or empty input returns before the START log line, so nothing is logged for this
            // kind.
            if (items == null || !items.Any())
            {
                return;
            }
            _trace.Log(LogLevel.Important, "KubernetesAdapter - START Collecting AWS EBS PV data for host " + _config.ServerAddress + "...");
            var persistentVolumes = new List<KubernetesAwsEbsPersistentVolume>();
            try
            {
                foreach (var item in items)
                {
                    // The Uid match ignores case and is checked only against the inventory, not
                    // against records built earlier in this loop, so two items with the same Uid
                    // in one call are both added.
                    if (_inventory.AwsEbsPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + item.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - Starting to build KubernetesAwsEbsPersistentVolume for " + item.Metadata?.Name + " ...");
                    // The common fields come from the generic builder, and the EBS-specific ones
                    // below are set only when the spec carries an awsElasticBlockStore block.
                    var persistentVolume = GetPersistentVolume<KubernetesAwsEbsPersistentVolume>(cluster, item);

                    // persistentVolume.VolumeSource == AwsElasticBlockStore
                    if (item.Spec?.AwsElasticBlockStore != null)
                    {
                        persistentVolume.VolumeSource = "awsElasticBlockStore";
                        persistentVolume.FsType = item.Spec?.AwsElasticBlockStore?.FsType;
                        // A missing partition is stored as 0, so an EBS spec without a partition
                        // gives Partition = 0, while the other EBS fields stay null when absent.
                        persistentVolume.Partition = item.Spec?.AwsElasticBlockStore?.Partition ?? 0;
                        persistentVolume.ReadOnly = item.Spec?.AwsElasticBlockStore?.ReadOnly;
                        persistentVolume.VolumeId = item.Spec?.AwsElasticBlockStore?.VolumeId;
                    }
                    
                    // Items without an EBS block are still added, with VolumeSource left at its
                    // default and only the common fields filled.
                    persistentVolumes.Add(persistentVolume);
                }
                
                _trace.Log(LogLevel.Important, "KubernetesAdapter - END Collecting AWS EBS PV information for host " + _config.ServerAddress + "...");
                // The new items are appended to the inventory list. Items that were already
                // present were skipped above and stay in it. On an
                // exception this line is never reached and the old list stays.
                _inventory.AwsEbsPersistentVolumes = _inventory.AwsEbsPersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: AWS EBS for host {_config.ServerAddress}...Exception: {ex}");
            }
        }
        
        /// <summary>
        /// Same flow as the EBS collector: skip Uids already in VSpherePersistentVolumes, build the
        /// common fields, add the vSphere path and filesystem type, then append the batch; progress
        /// and cancellation are not read.
        /// </summary>
        private void GetKubernetesVSpherePersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }
            _trace.Log(LogLevel.Important, "KubernetesAdapter - START Collecting vSphere Volume PV data for host " + _config.ServerAddress + "...");
            var persistentVolumes = new List<KubernetesVSphereVolumePersistentVolume>();
            try
            {
                foreach (var item in items)
                {
                    if (_inventory.VSpherePersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + item.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - Starting to build KubernetesVspherePersistentVolume for " + item.Metadata?.Name + " ...");
                    var persistentVolume = GetPersistentVolume<KubernetesVSphereVolumePersistentVolume>(cluster, item);

                    // persistentVolume.VolumeSource == VSphereVolume
                    if (item.Spec?.VSphereVolume != null)
                    {
                        // This label contains a space, unlike the single-word labels the EBS and
                        // CSI collectors store.
                        persistentVolume.VolumeSource = "vSphere Volume";
                        persistentVolume.FilesystemType = item.Spec?.VSphereVolume?.FsType;
                        persistentVolume.VolumePath = item.Spec?.VSphereVolume?.VolumePath;
                    }
                    
                    persistentVolumes.Add(persistentVolume);
                }
                
                _trace.Log(LogLevel.Important, "KubernetesAdapter - END Collecting vSphere Volume PV information for host " + _config.ServerAddress + "...");
                _inventory.VSpherePersistentVolumes = _inventory.VSpherePersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: vSphere Volume for host {_config.ServerAddress}...Exception: {ex}");
            }
        }
        
        /// <summary>
        /// Same flow again for CSI volumes, appending to CsiPersistentVolumes; an exception
        /// anywhere in the loop discards the whole batch and is only logged.
        /// </summary>
        private void GetKubernetesCsiPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }
            _trace.Log(LogLevel.Important, "KubernetesAdapter - START Collecting CSI PV data for host " + _config.ServerAddress + "...");
            var persistentVolumes = new List<KubernetesCsiPersistentVolume>();
            try
            {
                foreach (var item in items)
                {
                    if (_inventory.CsiPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + item.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }
                    
                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - Starting to build KubernetesCsiPersistentVolume for " + item.Metadata?.Name + " ...");
                    var persistentVolume = GetPersistentVolume<KubernetesCsiPersistentVolume>(cluster, item);
                    
                    // persistentVolume.VolumeSource == Csi
                    if (item.Spec?.Csi != null)
                    {
                        persistentVolume.VolumeSource = "csi";
                        persistentVolume.CsiDriver = item.Spec?.Csi?.Driver;
                        persistentVolume.FilesystemType = item.Spec?.Csi?.FsType;
                        // Protocol, ArrayId and VolumeGroup come from the driver's
                        // volumeAttributes and are null when that block is absent.
                        persistentVolume.Protocol = item.Spec?.Csi?.VolumeAttributes?.Protocol;
                        persistentVolume.ArrayId = item.Spec?.Csi?.VolumeAttributes?.ArrayID;
                        persistentVolume.VolumeGroup = item.Spec?.Csi?.VolumeAttributes?.VolumeGroup;
                        persistentVolume.VolumeHandle = item.Spec?.Csi?.VolumeHandle;
                    }
                    
                    persistentVolumes.Add(persistentVolume);
                }
                
                _trace.Log(LogLevel.Important, "KubernetesAdapter - END Collecting CSI PV information for host " + _config.ServerAddress + "...");
                _inventory.CsiPersistentVolumes = _inventory.CsiPersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type CSI for host {_config.ServerAddress}...Exception: {ex}");
            }
        }
        
        /// <summary>
        /// Creates an empty record of the requested subtype and copies the fields every volume kind
        /// shares: name, Uid, creation time, phase, access and volume mode, storage class, reclaim
        /// policy, capacity and the bound claim's name, namespace and Uid. The cluster name comes
        /// from the caller, not from the item.
        /// </summary>
        private T GetPersistentVolume<T>(string cluster, Ssh.DataModel.Kubernetes.PersistentVolumes.Item source) where T: KubernetesPersistentVolume, new()
        {
            var result = new T();
            result.PersistentVolumeName = source.Metadata?.Name;
            result.CreationTime = source.Metadata.CreationTimestamp;
            result.Uid = source.Metadata?.Uid;
            result.Cluster = cluster;
            // Only the first listed access mode is kept: an item listing ReadWriteOnce then
            // ReadOnlyMany records ReadWriteOnce, and an empty or missing list gives null.
            result.AccessMode = source.Spec?.AccessModes?.FirstOrDefault();;
            result.VolumeMode = source.Spec?.VolumeMode;
            result.Phase = source.Status?.Phase;
            // The capacity string goes to the shared size helper with GB and Byte as the two unit
            // arguments, and its result is stored as the byte count.
            result.CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage, GartaTro.Collector.Common.Enum.StorageSizeUnit.GB,GartaTro.Collector.Common.Enum.StorageSizeUnit.Byte);
            result.StorageClassName = source.Spec?.StorageClassName;
            result.ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy;
            result.Pvc = source.Spec?.ClaimRef?.Name;
            result.PvcNameSpace = source.Spec?.ClaimRef?.Namespace;
            result.PvcUid = source.Spec?.ClaimRef?.Uid;
            return result;
        }

        /// <summary>
        /// Returns true when the response has content; otherwise it marks the inventory as Warning,
        /// adds a line naming the endpoint and returns false.
        /// </summary>
        private bool CheckGetAsyncOutput(JObject output, string endpoint)
        {
            var result = true;
            // A null output and one whose text is blank both count as failed; an empty JObject
            // prints as {} and so passes.
            if (string.IsNullOrWhiteSpace(output?.ToString()))
            {
                _inventory.Status = "Warning";
                // Messages accumulate one line per failed endpoint, so several failures in one run
                // all stay listed while Status stays Warning.
                _inventory.Message += $"{endpoint} call failed. Confirm the user has access\n";
                result = false;
            }

            return result;

        }
    }
}
