/*
 * Lists the cluster's Kubernetes PersistentVolumes over the SSH connector and records those backed
 * by AWS EBS, Azure Disk, StorageOS or vSphere volumes. Each of the four methods runs the same
 * kubectl command and parses the JSON. It keeps only items of its own volume source and skips any
 * whose Uid is already stored. It then builds a model with the shared volume fields plus that
 * source's own fields and appends the new models to its own list in _info.KubernetesInformation.
 * No method reads another's list, so they can run in any order, but calling all four runs kubectl
 * four times. Exceptions while parsing or building are logged rather than thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.DataModel.Workloads;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using Renci.SshNet;
using Renci.SshNet.Common;
using Exception = System.Exception;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        #region Kubernetes persistent Volume information collectors: Aws EBS, Azure Disk, vSphere
        /// <summary>
        /// This function collects the Kubernetes AWS EBS persistent volume information and saves it to the KubernetesAwsEbsPersistentVolumes list
        /// </summary>
        /// <param name="clusterIp">Used to populate the Cluster Ip field of the object</param>
        public async Task GetAwsEbsPersistentVolumes(IProgress<IProgressDetails> progress,
           CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Verbose,
                $"SshAdapter.Kubernetes - START Collecting AWS EBS PV data for host {_config.Host}...");

            // Holds only the volumes built during this call; they are merged into the stored list
            // after the loop, so items skipped as duplicates never reach it.
            var persistentVolumesList = new List<KubernetesAwsEbsPersistentVolume>();
            // Asks kubectl for every PersistentVolume as JSON and pipes it through jq -c, which
            // compacts the document onto one line. PersistentVolumes are cluster-scoped, so
            // --all-namespaces does not change which ones come back.
            var pvResult = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress,
               cancellationToken, SshExecOptions.Optional, 30);

            // Null or whitespace output ends the method with nothing stored and no END log line.
            if (!string.IsNullOrWhiteSpace(pvResult))
            {
                // The try covers parsing and building. Because the merge is its last step, an
                // exception on the third of five items discards the two already built and leaves
                // the stored list as it was.
                try
                {
                    // The whole list response maps to KubernetesPersistentVolumesRoot, whose Items
                    // are the individual PersistentVolume objects.
                    var pvJson = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvResult);

                    // A literal null document deserializes to a null root and is passed over
                    // silently.
                    if (pvJson != null)
                    {
                        // Keeps only volumes whose spec has an awsElasticBlockStore section.
                        // Volumes of the other source types are left for the sibling methods,
                        // which filter the same output.
                        foreach (var source in pvJson.Items.Where(x => x.Spec?.AwsElasticBlockStore != null))
                        {
                            // Matching on Uid, ignoring case, against volumes stored by earlier
                            // calls lets the method run repeatedly without duplicating a volume.
                            // The name is not compared, so a volume recreated under the same name
                            // has a new Uid and is added again.
                            if (_info.KubernetesInformation.AwsEbsPersistentVolumes.Any(x =>
                               x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Verbose,
                                    $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Verbose,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesAwsEbsPersistentVolume for {source.Metadata?.Name} ...");
                            // These shared fields are filled the same way in all four methods.
                            // Only the first access mode is kept, so
                            // ["ReadWriteOnce","ReadOnlyMany"] gives "ReadWriteOnce" and an empty
                            // list gives null. The capacity string is converted by
                            // GetSizeValueFromString with StorageSizeUnit.Gi, and Cluster is taken
                            // from the caller's clusterIp rather than from the JSON.
                            var persistentVolume = new KubernetesAwsEbsPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = source?.Spec?.Capacity?.Storage?.GetSizeValueFromString(StorageSizeUnit.Gi),
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };

                            // The filter above already guarantees this section is present, so
                            // every volume that gets past the Uid check enters this block.
                            if (source.Spec?.AwsElasticBlockStore != null)
                            {
                                // One telemetry event tagged "aws" is raised for each newly
                                // recorded volume; volumes skipped as already scanned raise none.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>()
                                {
                                    { "Type", "aws" }
                                } );

                                // The source label is a fixed string set here, not read from the
                                // JSON.
                                persistentVolume.VolumeSource = "awsElasticBlockStore";
                                persistentVolume.FsType = source.Spec?.AwsElasticBlockStore?.FsType;
                                persistentVolume.Partition = source.Spec?.AwsElasticBlockStore?.Partition;
                                persistentVolume.ReadOnly = source.Spec?.AwsElasticBlockStore?.ReadOnly;
                                // The EBS volume ID, filesystem type, partition and read-only flag
                                // are copied as given, and each stays null when absent from the
                                // spec.
                                persistentVolume.VolumeId = source.Spec?.AwsElasticBlockStore?.VolumeId;
                            }

                            persistentVolumesList.Add(persistentVolume);
                        }

                        // Logged only when the root parsed; empty output or a parse failure ends
                        // without this line.
                        Trace.Log(LogLevel.Verbose,
                            $"SshAdapter.Kubernetes - END Collecting AWS EBS PV information for host {_config.Host}...");
                        // The volumes built in this call are added to the stored list. It
                        // is assigned only when the JSON parsed to a non-null root.
                        _info.KubernetesInformation.AwsEbsPersistentVolumes = _info.KubernetesInformation.AwsEbsPersistentVolumes?.Concat(persistentVolumesList).ToList() ?? persistentVolumesList;
                    }
                }
                catch (Exception e)
                {
                    // The full exception, including its stack trace, goes into the error log, and
                    // the method returns normally.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: AWS EBS Volume for host {_config.Host}...Exception: {e}");
                }
            }
        }

        /// <summary>
        /// This function collects the Kubernetes Azure Disk persistent volume information and saves it to the KubernetesAzureDiskPersistentVolumes list
        /// </summary>
        /// <param name="clusterIp">Used to populate the Cluster Ip field of the object</param>
        public async Task GetAzureDiskPersistentVolumes(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Verbose,
                $"SshAdapter.Kubernetes - START Collecting Azure Disk PV data for host {_config.Host}...");

            // Collects only the Azure Disk volumes found in this call's output.
            var persistentVolumesList = new List<KubernetesAzureDiskPersistentVolume>();
            // Runs a separate kubectl call from the AWS method, so each method sees the cluster as
            // it is when it runs.
            var pvResult = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress,
               cancellationToken, SshExecOptions.Optional, 30);

            if (!string.IsNullOrWhiteSpace(pvResult))
            {
                try
                {
                    var pvJson = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvResult);

                    if (pvJson != null)
                    {
                        // Selects volumes with an azureDisk section in their spec.
                        foreach (var source in pvJson.Items.Where(x => x.Spec?.AzureDisk != null))
                        {
                            // Checks the stored Azure Disk list, not the AWS one, so a Uid
                            // recorded by another method does not block this one.
                            if (_info.KubernetesInformation.AzureDiskPersistentVolumes.Any(x =>
                                x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Verbose,
                                    $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Verbose,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesAzureDiskPersistentVolume for {source.Metadata?.Name} ...");
                            // The shared fields are filled exactly as in the AWS EBS method, with
                            // capacity converted in StorageSizeUnit.Gi and the first access mode
                            // kept.
                            var persistentVolume = new KubernetesAzureDiskPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = source?.Spec?.Capacity?.Storage?.GetSizeValueFromString(StorageSizeUnit.Gi),
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };

                            if (source.Spec?.AzureDisk != null)
                            {
                                // The telemetry event carries type "azure", one per volume added.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>()
                                {
                                    { "Type", "azure" }
                                } );

                                // Copies the disk name, data disk URI, caching mode and kind from
                                // the azureDisk section. Unlike the other three methods, no
                                // VolumeSource label is set, so it keeps whatever default the
                                // model gives it.
                                persistentVolume.AzureDiskName = source.Spec?.AzureDisk?.DiskName;
                                persistentVolume.AzureDataDiskUri = source.Spec?.AzureDisk?.DataDiskUri;
                                persistentVolume.CachingMode = source.Spec?.AzureDisk?.CachingMode;
                                persistentVolume.Kind = source.Spec?.AzureDisk?.Kind;
                            }

                            // Only volumes that passed the Uid check are queued for the merge
                            // below.
                            persistentVolumesList.Add(persistentVolume);
                        }

                        Trace.Log(LogLevel.Verbose,
                            $"SshAdapter.Kubernetes - END Collecting Azure Disk PV information for host {_config.Host}...");
                        // The volumes built in this call are added to the stored Azure Disk
                        // list.
                        _info.KubernetesInformation.AzureDiskPersistentVolumes = _info.KubernetesInformation.AzureDiskPersistentVolumes?.Concat(persistentVolumesList).ToList() ?? persistentVolumesList;
                    }
                }
                catch (Exception e1)
                {
                    // A failure here is only logged, so later collection steps still run with the
                    // Azure Disk list unchanged.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Azure Volume for host {_config.Host}...Exception: {e1}");
                }
            }
        }

        /// <summary>
        /// This function collects the Kubernetes StorageOS persistent volume information and saves it to the KubernetesStorageOsPersistentVolumes list
        /// </summary>
        /// <param name="clusterIp">Used to populate the Cluster Ip field of the object</param>
        public async Task GetStorageOsPersistentVolumes(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Verbose,
                $"SshAdapter.Kubernetes - START Collecting StorageOs Volume PV data for host {_config.Host}...");

            // Collects the StorageOS volumes found in this call.
            var persistentVolumesList = new List<KubernetesStorageOsPersistentVolume>();
            var pvResult = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress,
               cancellationToken, SshExecOptions.Optional, 30);

            if (!string.IsNullOrWhiteSpace(pvResult))
            {
                try
                {
                    var pvJson = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvResult);

                    if (pvJson != null)
                    {
                        // Selects volumes whose spec has a storageos section.
                        foreach (var source in pvJson.Items.Where(x => x.Spec?.StorageOs != null))
                        {
                            // The stored list for this type is StorageOsVolumePersistentVolumes,
                            // and the Uid match against it ignores case as in the other methods.
                            if (_info.KubernetesInformation.StorageOsVolumePersistentVolumes.Any(x =>
                               x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Verbose,
                                    $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Verbose,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesStorageOsPersistentVolume for {source.Metadata?.Name} ...");
                            // Builds the same shared fields as the other three methods before the
                            // StorageOS-specific ones are added.
                            var persistentVolume = new KubernetesStorageOsPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = source?.Spec?.Capacity?.Storage?.GetSizeValueFromString(StorageSizeUnit.Gi),
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };

                            if (source.Spec?.StorageOs != null)
                            {
                                // The telemetry event carries type "storageOs".
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>()
                                {
                                    { "Type", "storageOs" }
                                } );

                                // Sets a fixed label for the StorageOS source, in the same way the
                                // AWS method sets its own label.
                                persistentVolume.VolumeSource = "StorageOS Volume";
                                persistentVolume.FsType = source.Spec?.StorageOs?.FsType;
                                // The volume name and namespace come from the storageos section
                                // and name the StorageOS volume. They are separate from the
                                // PersistentVolume's own name and from the claim's namespace set
                                // above.
                                persistentVolume.VolumeName = source.Spec?.StorageOs?.VolumeName;
                                persistentVolume.VolumeNamespace = source.Spec?.StorageOs?.VolumeNamespace;
                                persistentVolume.ReadOnly = source.Spec?.StorageOs?.ReadOnly;
                            }

                            // Added to this call's list only; the stored list changes at the merge
                            // after the loop.
                            persistentVolumesList.Add(persistentVolume);
                        }

                        Trace.Log(LogLevel.Verbose,
                            $"SshAdapter.Kubernetes - END Collecting StorageOs Volume PV information for host {_config.Host}...");
                        // The volumes built in this call are added to the stored StorageOS
                        // list.
                        _info.KubernetesInformation.StorageOsVolumePersistentVolumes = _info.KubernetesInformation.StorageOsVolumePersistentVolumes?.Concat(persistentVolumesList).ToList() ?? persistentVolumesList;
                    }
                }
                catch (Exception e1)
                {
                    // Errors are logged with the StorageOS label so they can be told apart from
                    // the other three parsers' messages.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: StorageOs Volume for host {_config.Host}...Exception: {e1}");
                }
            }
        }

        /// <summary>
        /// This function collects the Kubernetes vSphere Volume persistent volume information and saves it to the KubernetesVSphereVolumePersistentVolumes list
        /// </summary>
        /// <param name="clusterIp">Used to populate the Cluster Ip field of the object</param>
        public async Task GetVSphereVolumePersistentVolumes(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Verbose,
                $"SshAdapter.Kubernetes - START Collecting VSphere Volume PV data for host {_config.Host}...");

            // Collects the vSphere volumes found in this call.
            var persistentVolumesList = new List<KubernetesVSphereVolumePersistentVolume>();
            var pvResult = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress,
               cancellationToken, SshExecOptions.Optional, 30);

            if (!string.IsNullOrWhiteSpace(pvResult))
            {
                try
                {
                    var pvJson = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvResult);

                    if (pvJson != null)
                    {
                        // Selects volumes whose spec has a vsphereVolume section.
                        foreach (var source in pvJson.Items.Where(x => x.Spec?.VsphereVolume != null))
                        {
                            // The Uid is checked against the stored vSphere list only.
                            if (_info.KubernetesInformation.VSphereVolumePersistentVolumes.Any(x =>
                               x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Verbose,
                                    $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Verbose,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesVSphereVolumePersistentVolume for {source.Metadata?.Name} ...");
                            // The shared fields are built in the same way as in the other three
                            // methods.
                            var persistentVolume = new KubernetesVSphereVolumePersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = source?.Spec?.Capacity?.Storage?.GetSizeValueFromString(StorageSizeUnit.Gi),
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };

                            if (source.Spec?.VsphereVolume != null)
                            {
                                // The telemetry event carries type "vSphere".
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>()
                                {
                                    { "Type", "vSphere" }
                                } );

                                // Copies the volume path, filesystem type and storage policy ID
                                // and name. No VolumeSource label is set for this type.
                                persistentVolume.VolumePath = source.Spec?.VsphereVolume?.VolumePath;
                                persistentVolume.FsType = source.Spec?.VsphereVolume?.FsType;
                                persistentVolume.StoragePolicyId = source.Spec?.VsphereVolume?.StoragePolicyId;
                                persistentVolume.StoragePolicyName = source.Spec?.VsphereVolume?.StoragePolicyName;
                            }

                            // Added to this call's list only; the stored vSphere list changes at
                            // the merge after the loop.
                            persistentVolumesList.Add(persistentVolume);
                        }

                        Trace.Log(LogLevel.Verbose,
                            $"SshAdapter.Kubernetes - END Collecting VSphere Volume PV information for host {_config.Host}...");
                        // The volumes built in this call are added to the stored vSphere list.
                        _info.KubernetesInformation.VSphereVolumePersistentVolumes = _info.KubernetesInformation.VSphereVolumePersistentVolumes?.Concat(persistentVolumesList).ToList() ?? persistentVolumesList;
                    }
                }
                catch (Exception e1)
                {
                    // As in the other methods, a parse failure leaves the stored vSphere list as
                    // it was before the call.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: vSphere Volume for host {_config.Host}...Exception: {e1}");
                }
            }
        }

        #endregion
    }
}
