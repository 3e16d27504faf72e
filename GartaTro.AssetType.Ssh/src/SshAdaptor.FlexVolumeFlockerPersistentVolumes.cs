/*
 * Collects Kubernetes persistent volumes of two source types over the SSH connection and stores
 * them in the shared `_info.KubernetesInformation`. Each method runs the same elevated `kubectl`
 * listing on its own and deserializes the compact JSON into `KubernetesPersistentVolumesRoot`. It
 * keeps only the items carrying its volume source and builds one record per volume with cluster,
 * capacity, claim and source details. Volumes whose Uid is already stored are skipped, and one
 * telemetry event is raised per volume recorded. Parse or processing failures are logged and
 * swallowed, so the caller always continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Ssh
{
    /// <summary>
    /// GartaTro Collector asset type collector implementation for Ssh
    /// </summary>
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Builds FlexVolume records from every persistent volume listed on the host, stamping each
        /// with the given `clusterIp` as its `Cluster`.
        /// </summary>
        private async Task KubernetesFlexVolumeCollectAsync(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting Flex Volume PV data for host {_config.Host}...");
            var flexVolumePersistentVolumes = new List<KubernetesFlexVolumePersistentVolume>();
            // `jq -c` turns the `kubectl` JSON into one compact line before it is returned through
            // the connector.
            var command = CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c");

            // The cancellation token and progress go to the connector. With
            // `ConfigureAwait(false)`, the rest of the method may resume on a thread-pool thread.
            var flexVolume = await Connector
                .ExecuteCommand(command, progress, cancellationToken).ConfigureAwait(false);

            // Empty or whitespace output ends the method quietly: nothing is logged as an error
            // and the stored FlexVolume list is left unchanged.
            if (!string.IsNullOrWhiteSpace(flexVolume))
            {
                try
                {
                    var flexVolumePersistentVolume =
                        JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(flexVolume);

                    if (flexVolumePersistentVolume != null)
                    {
                        // A null `Items` makes `Where` throw `ArgumentNullException`, which is
                        // caught below. Items without a spec or FlexVolume section are skipped.
                        foreach (var item in flexVolumePersistentVolume.Items.Where(item => item.Spec?.FlexVolume != null))
                        {
                            // Deduplicates by Uid, ignoring case, but only against volumes stored
                            // before this call. Two items with the same Uid in one listing are
                            // both added. A stored volume with a null Uid makes `Equals` throw,
                            // which ends the whole collection through the catch block.
                            if (_info.KubernetesInformation.FlexVolumePersistentVolumes.Any(volume =>
                                    volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug,
                                    $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Debug,
                                $"SshAdapter.Kubernetes - Starting to build {nameof(KubernetesFlexVolumePersistentVolume)} for {item.Metadata?.Name} ...");

                            // Null-conditional access leaves a field null when its section is
                            // missing. Only the first access mode is kept. Capacity goes through
                            // `KubernetesHelpers.GetSizeValueFromString` with GiB and B as its
                            // unit arguments.
                            var kubernetesFlexVolumePersistentVolume = new KubernetesFlexVolumePersistentVolume()
                            {
                                PersistentVolumeName = item.Metadata?.Name,
                                CreationTime = item.Metadata?.CreationTimestamp,
                                Uid = item.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = item.Spec?.VolumeMode,
                                Phase = item.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item.Spec?.Capacity?.Storage,
                                    StorageSizeUnit.GiB, StorageSizeUnit.B),
                                StorageClassName = item.Spec?.StorageClassName,
                                ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = item.Spec?.ClaimRef?.Name,
                                PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                PvcUid = item.Spec?.ClaimRef?.Uid
                            };

                            // Check if parameter has values to make sure it's the item that holds the specific volume source
                            if (item.Spec?.FlexVolume != null)
                            {
                                // Sent once per recorded volume, so five FlexVolume items give
                                // five events with `Type` set to `flexVolume`.
                                Session.Telemetry.AddEvent(
                                    "GenericCollectionStats",
                                    "K8PersistentVolumeType",
                                    new Dictionary<string, string> {{"Type", "flexVolume"}});

                                // The earlier filter guarantees `Spec` and `FlexVolume` are
                                // non-null here, so the inner member accesses cannot fail.
                                kubernetesFlexVolumePersistentVolume.VolumeSource = "FlexVolume";
                                kubernetesFlexVolumePersistentVolume.FsType = item.Spec?.FlexVolume.FsType;
                                kubernetesFlexVolumePersistentVolume.Driver = item.Spec?.FlexVolume.Driver;
                                kubernetesFlexVolumePersistentVolume.ReadOnly = item.Spec?.FlexVolume.ReadOnly;
                            }

                            flexVolumePersistentVolumes.Add(kubernetesFlexVolumePersistentVolume);
                        }

                        Trace.Log(LogLevel.Debug,
                            $"SshAdapter.Kubernetes - END Collecting FlexVolume PV information for host {_config.Host}...");

                        // Reached only when deserialization returned an object. New records are
                        // appended to the volumes already stored.
                        _info.KubernetesInformation.FlexVolumePersistentVolumes =
                            (_info.KubernetesInformation.FlexVolumePersistentVolumes ?? new List<KubernetesFlexVolumePersistentVolume>())
                            .Concat(flexVolumePersistentVolumes).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // Logs the full exception with the host. No list is assigned, and the task
                    // still completes successfully.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Flex Volume for host {_config.Host}...Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Same flow as the FlexVolume method, but for Flocker volumes, adding the Flocker dataset
        /// name and UUID to each record.
        /// </summary>
        private async Task KubernetesFlockerCollectAsync(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting Flocker PV data for host {_config.Host}...");
            var flockerPersistentVolumes = new List<KubernetesFlockerPersistentVolume>();
            // The identical listing command runs again rather than reusing the earlier output, so
            // each method makes its own SSH round trip.
            var command = CommandFactory.CreateElevatedCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c");

            var flocker = await Connector
                .ExecuteCommand(command, progress, cancellationToken).ConfigureAwait(false);

            // Empty or whitespace output leaves the stored Flocker list unchanged.
            if (!string.IsNullOrWhiteSpace(flocker))
            {
                try
                {
                    var flockerPersistentVolume =
                        JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(flocker);

                    if (flockerPersistentVolume != null)
                    {
                        // A Flocker section without metadata is filtered out, so such volumes are
                        // never recorded. A null `Items` throws and is caught below.
                        foreach (var item in flockerPersistentVolume.Items.Where(item =>
                                     item.Spec?.Flocker?.Metadata != null))
                        {
                            // Compared case-insensitively against the Uids stored before this call
                            // only. A null stored Uid throws and aborts the loop through the catch
                            // block.
                            if (_info.KubernetesInformation.FlockerPersistentVolumes.Any(volume =>
                                    volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug,
                                    $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Debug,
                                $"SshAdapter.Kubernetes - Starting to build {nameof(KubernetesFlockerPersistentVolume)} for {item.Metadata?.Name} ...");

                            // Shared fields are filled exactly as in the FlexVolume record.
                            // Missing metadata, spec or claim sections yield nulls, and only the
                            // first access mode is kept.
                            var kubernetesFlockerPersistentVolume = new KubernetesFlockerPersistentVolume()
                            {
                                PersistentVolumeName = item.Metadata?.Name,
                                CreationTime = item.Metadata?.CreationTimestamp,
                                Uid = item.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = item.Spec?.VolumeMode,
                                Phase = item.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item.Spec?.Capacity?.Storage,
                                    StorageSizeUnit.GiB, StorageSizeUnit.B),
                                StorageClassName = item.Spec?.StorageClassName,
                                ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = item.Spec?.ClaimRef?.Name,
                                PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                PvcUid = item.Spec?.ClaimRef?.Uid
                            };

                            // Check if parameter has values to make sure it's the item that holds the specific volume source
                            if (item.Spec?.Flocker?.Metadata != null)
                            {
                                // One event per recorded Flocker volume, tagged `flocker`.
                                Session.Telemetry.AddEvent(
                                    "GenericCollectionStats",
                                    "K8PersistentVolumeType",
                                    new Dictionary<string, string> { { "Type", "flocker" } });

                                kubernetesFlockerPersistentVolume.VolumeSource = "Flocker";
                                // `Spec`, `Flocker` and `Metadata` are known non-null here because
                                // of the filter. The dataset values themselves may still be null.
                                kubernetesFlockerPersistentVolume.DatasetName =
                                    item.Spec?.Flocker.Metadata.DatasetName;
                                kubernetesFlockerPersistentVolume.DatasetUuid =
                                    item.Spec?.Flocker.Metadata.DatasetUuid;
                            }

                            flockerPersistentVolumes.Add(kubernetesFlockerPersistentVolume);
                        }

                        Trace.Log(LogLevel.Debug,
                            $"SshAdapter.Kubernetes - END Collecting Flocker PV information for host {_config.Host}...");

                        // Assigned whenever deserialization succeeded, appending new records to
                        // the volumes already stored.
                        _info.KubernetesInformation.FlockerPersistentVolumes =
                            (_info.KubernetesInformation.FlockerPersistentVolumes ?? new List<KubernetesFlockerPersistentVolume>())
                            .Concat(flockerPersistentVolumes).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in parsing, filtering or building ends up here. It is logged
                    // with the host, and the stored Flocker list is left as it was.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Flocker for host {_config.Host}...Exception: {ex}");
                }
            }
        }
    }
}
