/*
 * Collects cluster storage inventory and merges it into the shared _inventory lists. The three
 * async methods each fetch one Kubernetes API list, check the response, deserialize it with
 * Newtonsoft.Json, and map each item into a domain object tagged with the cluster name. The four
 * persistent-volume methods receive already-fetched PV items and add type-specific fields to a
 * base object from GetPersistentVolume. Every method skips items whose metadata UID already
 * appears in its target inventory list, comparing case-insensitively. Each builds its results in a
 * local list and appends them to the inventory in one step at the end.
 */
using System.Diagnostics;

namespace GartaTro.AssetType.Kubernetes.Helpers;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Collector.Common.Enum;
using Collector.Common.Interfaces;
using Collector.Common.Progress;

using Config;

using DataModel.DomainModels;


using ExcelGeneration;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DataModel.Helpers;
using Ssh.DataModel.Kubernetes.StorageClasses;
using Ssh.DataModel.Kubernetes.VolumeSnapshotsContent;
using Ssh.DataModel.Kubernetes.VolumeSnapshots;

public partial class KubernetesTarget
{
    /// <summary>
    /// Reads StorageClasses for the cluster and appends new ones to _inventory.StorageClasses. If
    /// the response fails CheckGetAsyncOutput, the method returns early without the END log and
    /// leaves the inventory unchanged.
    /// </summary>
    private async Task GetKubernetesStorageClassesAsync(string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _trace.Log(LogLevel.Information, "KubernetesAdapter - START Collecting StorageClasses information for host " + _config.ServerAddress + "...");

            var items = new List<KubernetesStorageClass>();

            // Awaits the connector call; a cancellation or fault surfaces here before any
            // inventory work starts.
            var apiOutput = await _connector.GetAsync("apis/storage.k8s.io/v1/storageclasses", progress, cancellationToken, true);

            // The path string is repeated for CheckGetAsyncOutput, so if the endpoint changes,
            // both literals must change together.
            if(!CheckGetAsyncOutput(apiOutput, "apis/storage.k8s.io/v1/storageclasses"))
            {
                return;
            }

            // Each deserialization error is passed to OnJsonDeserializeError through the
            // Newtonsoft Error callback. Whether parsing goes on after a bad field depends on
            // whether that handler marks the error handled.
            var root = Newtonsoft.Json.JsonConvert.DeserializeObject<KubernetesStorageClassesRoot>(apiOutput.ToString(),
                new JsonSerializerSettings
                {
                    Error = (sender, args) =>
                    {
                        OnJsonDeserializeError(sender, args);
                    }
                });

            // A null root, for example from an empty response body, produces an empty list, so
            // nothing is added to the inventory below.
            if (root != null)
            {
                foreach (var storageclass in root.Items)
                {
                    // A cancellation here throws before the final Concat, so a cancelled run adds
                    // none of this call's storage classes to the inventory.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Matching ignores case, so an inventory entry with Uid "ABC-1" causes an
                    // incoming "abc-1" to be skipped. When Metadata is null the incoming Uid is
                    // null, which matches no entry, so the item is kept.
                    if (_inventory.StorageClasses.Any(x => x.Uid.Equals(storageclass.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + storageclass.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - starting to build StorageClass: " + storageclass.Metadata?.Name + " ...");
                    KubernetesStorageClass item = new KubernetesStorageClass();
               
                    // Metadata and Parameters are read with null-conditional access, so a missing
                    // section leaves the mapped fields null instead of throwing.
                    item.StorageClassName = storageclass.Metadata?.Name;
                    item.Uid = storageclass.Metadata?.Uid;
                    item.Cluster = cluster;
                    item.FilesystemType = storageclass.Parameters?.FsType;
                    item.ArrayId = storageclass.Parameters?.ArrayID;
                    // AllowVolumeExpansion, Provisioner, ReclaimPolicy and VolumeBindingMode are
                    // copied as they are, with no defaulting.
                    item.AllowVolumeExpansion = storageclass.AllowVolumeExpansion;
                    item.Provisioner = storageclass.Provisioner;
                    item.ReclaimPolicy = storageclass.ReclaimPolicy;
                    item.VolumeBindingMode = storageclass.VolumeBindingMode;
                    item.CreationTimestamp = storageclass.Metadata?.CreationTimestamp;
                

                    items.Add(item);
                }
            }

            _trace.Log(LogLevel.Information, "KubernetesAdapter - END Collecting StorageClasses information for host " + _config.ServerAddress + "...");

            // The new items are appended only after the loop, so duplicate checks during the loop
            // read the earlier inventory list.
            _inventory.StorageClasses = _inventory.StorageClasses.Concat(items).ToList();
        }

        /// <summary>
        /// Reads VolumeSnapshotContents and appends new ones to _inventory.VolumeSnapshotContents,
        /// following the same fetch, check, deserialize, skip and append steps as the storage class
        /// method.
        /// </summary>
        private async Task GetKubernetesVolumeSnapshotsContentAsync(string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _trace.Log(LogLevel.Information, "KubernetesAdapter - START Collecting VolumeSnapshotContents information for host " + _config.ServerAddress + "...");

            var items = new List<KubernetesVolumeSnapshotContent>();

            var apiOutput = await _connector.GetAsync("apis/snapshot.storage.k8s.io/v1/volumesnapshotcontents", progress, cancellationToken, true);

            if (!CheckGetAsyncOutput(apiOutput, "apis/snapshot.storage.k8s.io/v1/volumesnapshotcontents"))
            {
                return;
            }

            // Errors are routed to the same OnJsonDeserializeError handler used by the other
            // fetches.
            var root = Newtonsoft.Json.JsonConvert.DeserializeObject<KubernetesVolumeSnapshotsContentRoot>(apiOutput.ToString(),
                new JsonSerializerSettings
                {
                    Error = (sender, args) =>
                    {
                        OnJsonDeserializeError(sender, args);
                    }
                });

            // A null root leaves the local list empty, so the Concat below adds nothing.
            if (root != null)
            {
                foreach (var item in root.Items)
                {
                    // Checked once per item; throwing here discards the whole batch, because the
                    // inventory is updated only after the loop.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Duplicates are found by UID against the inventory as it stood before this
                    // call, using the same case-insensitive rule as storage classes.
                    if (_inventory.VolumeSnapshotContents.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + item.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - starting to build VolumeSnapshotContent: " + item.Metadata?.Name + " ...");
                    KubernetesVolumeSnapshotContent volumeSnapshotContent = new KubernetesVolumeSnapshotContent();

                    volumeSnapshotContent.VolumeSnapshotContentName = item.Metadata?.Name;
                    volumeSnapshotContent.Uid = item.Metadata?.Uid;
                    volumeSnapshotContent.Cluster = cluster;
                    // The snapshot reference name and namespace come from Spec.VolumeSnapshotRef;
                    // either is null when Spec or the reference is missing.
                    volumeSnapshotContent.RefVolumeSnapshotName = item.Spec?.VolumeSnapshotRef?.Name;
                    volumeSnapshotContent.RefVolumeSnapshotNameSpace = item.Spec?.VolumeSnapshotRef?.Namespace;
                    volumeSnapshotContent.VolumeSnapshotClassName = item.Spec?.VolumeSnapshotClassName;
                    volumeSnapshotContent.Driver = item.Spec?.Driver;
                    // The source recorded for a content object is the volume handle, while
                    // VolumeSnapshot records a PVC name as its source.
                    volumeSnapshotContent.VolumeSnapshotContentSource = item.Spec?.Source?.VolumeHandle;
                    // A missing Status becomes false, so a snapshot without status reads the same
                    // as one that reports it is not ready.
                    volumeSnapshotContent.ReadyToUse = item.Status?.ReadyToUse ?? false;
                    volumeSnapshotContent.DeletionPolicy = item.Spec?.DeletionPolicy;
                    // Without Metadata or a grace period the value becomes 0, which cannot be told
                    // apart from an explicit 0.
                    volumeSnapshotContent.DeletionGracePeriodSeconds = item.Metadata?.DeletionGracePeriodSeconds ?? 0;
                    volumeSnapshotContent.SnapshotHandle = item.Status?.SnapshotHandle;
                    volumeSnapshotContent.CreationTime = item.Metadata?.CreationTimestamp;
                    // A missing restore size is stored as 0 bytes.
                    volumeSnapshotContent.RestoreSizeBytes = item.Status?.RestoreSize ?? 0;

                    items.Add(volumeSnapshotContent);
                }
            }

            _trace.Log(LogLevel.Information, "KubernetesAdapter - END Collecting VolumeSnapshotContents information for host " + _config.ServerAddress + "...");

            _inventory.VolumeSnapshotContents = _inventory.VolumeSnapshotContents.Concat(items).ToList();
        }

        /// <summary>
        /// Reads namespaced VolumeSnapshots and appends new ones to _inventory.VolumeSnapshots,
        /// following the same fetch, check, deserialize, skip and append steps as the other two
        /// fetches.
        /// </summary>
        private async Task GetKubernetesVolumeSnapshotsAsync(string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _trace.Log(LogLevel.Information, "KubernetesAdapter - START Collecting VolumeSnapshots information for host " + _config.ServerAddress + "...");

            var volumeSnapshots = new List<KubernetesVolumeSnapshot>();

            var apiOutput = await _connector.GetAsync("apis/snapshot.storage.k8s.io/v1/volumesnapshots", progress, cancellationToken, true);

            if (!CheckGetAsyncOutput(apiOutput, "apis/snapshot.storage.k8s.io/v1/volumesnapshots"))
            {
                return;
            }

            var volumeSnapshotsRoot = Newtonsoft.Json.JsonConvert.DeserializeObject<KubernetesVolumeSnapshotsRoot>(apiOutput.ToString(),
                new JsonSerializerSettings
                {
                    Error = (sender, args) =>
                    {
                        OnJsonDeserializeError(sender, args);
                    }
                });

            if (volumeSnapshotsRoot != null)
            {
                foreach (var item in volumeSnapshotsRoot.Items)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // The UID check reads only the inventory. Items taken earlier in this same
                    // loop sit in the local list and are not checked.
                    if (_inventory.VolumeSnapshots.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + item.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - starting to build VolumeSnapshot: " + item.Metadata?.Name + " ...");
                    KubernetesVolumeSnapshot volumeSnapshot = new KubernetesVolumeSnapshot();

                    volumeSnapshot.VolumeSnapshotName = item.Metadata?.Name;
                    volumeSnapshot.Uid = item.Metadata?.Uid;
                    volumeSnapshot.Cluster = cluster;
                    volumeSnapshot.NameSpace = item.Metadata?.Namespace;
                    // For a VolumeSnapshot the source is the PVC name from Spec.Source, not a
                    // volume handle.
                    volumeSnapshot.VolumeSnapshotSource = item.Spec?.Source?.PersistentVolumeClaimName;
                    volumeSnapshot.ClassName = item.Spec?.VolumeSnapshotClassName;
                    // Links the snapshot to its content object by name, which can be matched
                    // against VolumeSnapshotContentName from the method above.
                    volumeSnapshot.BoundVolumeSnapshotContentName = item.Status?.BoundVolumeSnapshotContentName;
                    // Unlike the content method, which stores the restore size directly, this
                    // passes the status value to the KubernetesHelpers conversion with Gigabyte
                    // and Byte units.
                    volumeSnapshot.RestoreSizeBytes = DataModel.Helpers.KubernetesHelpers.GetSizeValueFromString(item.Status?.RestoreSize, StorageSizeUnit.Gigabyte, StorageSizeUnit.Byte);
                    volumeSnapshot.ReadyToUse = item.Status?.ReadyToUse ?? false;
                    volumeSnapshot.CreationTimestamp = item.Metadata?.CreationTimestamp;

                    volumeSnapshots.Add(volumeSnapshot);
                }
            }

            _trace.Log(LogLevel.Information, "KubernetesAdapter - END Collecting VolumeSnapshots information for host " + _config.ServerAddress + "...");

            // Concat plus ToList assigns a new list, so code holding the old list reference does
            // not see these snapshots.
            _inventory.VolumeSnapshots = _inventory.VolumeSnapshots.Concat(volumeSnapshots).ToList();
        }

        /// <summary>
        /// Adds iSCSI details to PVs passed in by the caller. A null or empty list returns before
        /// any logging. Any exception in the loop is logged and drops the whole batch, because the
        /// Concat sits inside the same try.
        /// </summary>
        private void GetKubernetesIscsiDiskPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }

            _trace.Log(LogLevel.Information, "KubernetesAdapter - START Collecting IscsiDisk PV data for host " + _config.ServerAddress + "...");

            var persistentVolumes = new List<KubernetesIscsiDiskPersistentVolume>();

            try
            {
                foreach (var item in items)
                {
                    // The same case-insensitive UID skip as the fetch methods, checked against
                    // IscsiDiskPersistentVolumes.
                    if (_inventory.IscsiDiskPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + item.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - Starting to build KubernetesIscsiDiskPersistentVolume for " + item.Metadata?.Name + " ...");

                    // Common PV fields are filled by GetPersistentVolume. The iSCSI fields below
                    // are set only when the spec carries an Iscsi section.
                    var persistentVolume = GetPersistentVolume<KubernetesIscsiDiskPersistentVolume>(cluster, item);

                    // Without an Iscsi section the item is still added, with VolumeSource and the
                    // iSCSI fields left as GetPersistentVolume returned them.
                    if (item.Spec?.Iscsi != null)
                    {
                        persistentVolume.VolumeSource = "Iscsi";
                        // The ?. on Spec is repeated here, but Iscsi was already checked as
                        // non-null, so Spec is non-null inside this block.
                        persistentVolume.FsType = item.Spec?.Iscsi.FsType;
                        persistentVolume.ReadOnly = item.Spec?.Iscsi.ReadOnly;
                        persistentVolume.Iqn = item.Spec?.Iscsi.Iqn;
                        persistentVolume.IscsiInterface = item.Spec?.Iscsi.IscsiInterface;
                        persistentVolume.Lun = item.Spec?.Iscsi.Lun;
                        persistentVolume.InitiatorName = item.Spec?.Iscsi.InitiatorName;
                    }

                    persistentVolumes.Add(persistentVolume);
                }

                _trace.Log(LogLevel.Information, "KubernetesAdapter - END Collecting IscsiDisk PV information for host " + _config.ServerAddress + "...");

                // Reached only if every item mapped without throwing, so the inventory gets all of
                // this batch or none of it.
                _inventory.IscsiDiskPersistentVolumes = _inventory.IscsiDiskPersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: IscsiDisk for host {_config.ServerAddress}...Exception: {ex}");
            }
        }

        /// <summary>
        /// Adds GlusterFs path and read-only flag to the supplied PVs. It keeps the same
        /// empty-input return, UID skip, and all-or-nothing try block as the iSCSI method.
        /// </summary>
        private void GetKubernetesGlusterFsPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }

            _trace.Log(LogLevel.Information, "KubernetesAdapter - START Collecting GlusterFs PV data for host " + _config.ServerAddress + "...");

            var persistentVolumes = new List<KubernetesGlusterFsVolumePersistentVolume>();

            try
            {
                foreach (var item in items)
                {
                    if (_inventory.GlusterFsVolumePersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + item.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - Starting to build KubernetesGlusterFsVolumePersistentVolume for " + item.Metadata?.Name + " ...");

                    var persistentVolume = GetPersistentVolume<KubernetesGlusterFsVolumePersistentVolume>(cluster, item);

                    // Only a non-null GlusterFs section sets VolumeSource to "GlusterFs". Other
                    // items are added with the base fields alone.
                    if (item.Spec?.GlusterFs != null)
                    {
                        persistentVolume.VolumeSource = "GlusterFs";
                        persistentVolume.Path = item.Spec?.GlusterFs.Path;
                        persistentVolume.ReadOnly = item.Spec?.GlusterFs.ReadOnly;
                    }

                    persistentVolumes.Add(persistentVolume);
                }

                _trace.Log(LogLevel.Information, "KubernetesAdapter - END Collecting GlusterFs PV information for host " + _config.ServerAddress + "...");

                // The catch below logs the failure with the host address and leaves
                // GlusterFsVolumePersistentVolumes unchanged.
                _inventory.GlusterFsVolumePersistentVolumes = _inventory.GlusterFsVolumePersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: GlusterFs for host {_config.ServerAddress}...Exception: {ex}");
            }
        }

        /// <summary>
        /// Adds Flocker dataset name and UUID to the supplied PVs. Input handling and merging are
        /// the same as for the other PV types.
        /// </summary>
        private void GetKubernetesFlockerPersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }

            _trace.Log(LogLevel.Information, "KubernetesAdapter - START Collecting Flocker PV data for host " + _config.ServerAddress + "...");

            var persistentVolumes = new List<KubernetesFlockerPersistentVolume>();

            try
            {
                foreach (var item in items)
                {
                    if (_inventory.FlockerPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + item.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - Starting to build KubernetesFlockerPersistentVolume for " + item.Metadata?.Name + " ...");

                    var persistentVolume = GetPersistentVolume<KubernetesFlockerPersistentVolume>(cluster, item);

                    // Requires both Flocker and its Metadata, so a Flocker section without
                    // metadata gets no VolumeSource and no dataset fields.
                    if (item.Spec?.Flocker?.Metadata != null)
                    {
                        persistentVolume.VolumeSource = "Flocker";
                        persistentVolume.DatasetName = item.Spec?.Flocker.Metadata.DatasetName;
                        persistentVolume.DatasetUuid = item.Spec?.Flocker.Metadata.DatasetUuid;
                    }

                    persistentVolumes.Add(persistentVolume);
                }

                _trace.Log(LogLevel.Information, "KubernetesAdapter - END Collecting Flocker PV information for host " + _config.ServerAddress + "...");

                // Runs after the whole loop, so a throw part way leaves FlockerPersistentVolumes
                // as it was.
                _inventory.FlockerPersistentVolumes = _inventory.FlockerPersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: Flocker for host {_config.ServerAddress}...Exception: {ex}");
            }
        }

        /// <summary>
        /// Adds FlexVolume filesystem type, driver and read-only flag to the supplied PVs. It
        /// follows the same empty-input return, UID skip, and single append inside a try as the
        /// other PV methods.
        /// </summary>
        private void GetKubernetesFlexVolumePersistentVolumes(List<Ssh.DataModel.Kubernetes.PersistentVolumes.Item> items, string cluster, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (items == null || !items.Any())
            {
                return;
            }

            _trace.Log(LogLevel.Information, "KubernetesAdapter - START Collecting Flex Volume PV data for host " + _config.ServerAddress + "...");

            var persistentVolumes = new List<KubernetesFlexVolumePersistentVolume>();

            try
            {
                foreach (var item in items)
                {
                    if (_inventory.FlexVolumePersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        _trace.Log(LogLevel.Debug, "KubernetesAdapter - detected this item " + item.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    _trace.Log(LogLevel.Debug, "KubernetesAdapter - Starting to build KubernetesFlexVolumePersistentVolume for " + item.Metadata?.Name + " ...");

                    var persistentVolume = GetPersistentVolume<KubernetesFlexVolumePersistentVolume>(cluster, item);

                    // Items without a FlexVolume section are kept with only the fields from
                    // GetPersistentVolume.
                    if (item.Spec?.FlexVolume != null)
                    {
                        persistentVolume.VolumeSource = "FlexVolume";
                        persistentVolume.FsType = item.Spec?.FlexVolume.FsType;
                        persistentVolume.Driver = item.Spec?.FlexVolume.Driver;
                        persistentVolume.ReadOnly = item.Spec?.FlexVolume.ReadOnly;
                    }

                    persistentVolumes.Add(persistentVolume);
                }

                _trace.Log(LogLevel.Information, "KubernetesAdapter - END Collecting FlexVolume PV information for host " + _config.ServerAddress + "...");

                // Appends in one step inside the try. An exception in any item's mapping skips
                // this line, and the catch logs it.
                _inventory.FlexVolumePersistentVolumes = _inventory.FlexVolumePersistentVolumes.Concat(persistentVolumes).ToList();
            }
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, $"KubernetesAdapter - Caught exception while parsing the Persistent Volume data for type PV: Flex Volume for host {_config.ServerAddress}...Exception: {ex}");
            }
        }
    }
