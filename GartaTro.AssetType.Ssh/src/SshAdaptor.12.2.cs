/*
 * Collects Kubernetes persistent volumes of three source kinds (Portworx, Quobyte and RBD) from a
 * host through the adaptor's SSH connector and appends them to the lists on
 * _info.KubernetesInformation. Each method runs the same kubectl listing of PersistentVolume
 * objects piped through jq and deserializes the JSON into KubernetesPersistentVolumesRoot. It
 * keeps only the items that carry its own source block and maps each one into a typed record
 * holding the common PV fields plus the fields for that source. Items whose Uid is already in the
 * target list are skipped, so a repeated call adds only volumes not yet recorded. A parse or
 * mapping failure is logged and leaves that list as it was.
 */
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Entities;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Helpers;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        #region Private Methods
        /// <summary>
        /// Reads every PersistentVolume in the cluster and records those backed by Portworx. The
        /// clusterIp argument is stored unchanged in each new record's Cluster field.
        /// </summary>
        private async Task CheckForPortworxVolume(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Informational,
                $"SshAdapter.Kubernetes - START Collecting Portworx Volume PV data for host {_config.Host}...");

            // Holds only the volumes built in this call. They are merged into _info after the
            // loop, so an exception partway through the loop discards all of them.
            var pResults = new List<KubernetesPortworxPersistentVolume>();
            // Runs with SshExecOptions.Optional and the caller's cancellation token. The jq -c
            // stage prints the JSON in compact form, so the result is a single string that is
            // deserialized as a whole.
            var results = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken,
                SshExecOptions.Optional);

            // On empty or whitespace output only the START line is logged and _info is left
            // unchanged.
            if (!string.IsNullOrWhiteSpace(results))
            {
                try
                {
                    // Deserializing, mapping and merging all sit in one try block. Malformed JSON
                    // or a failure while building any record ends the pass, which is logged as an
                    // error and not thrown to the caller.
                    var work = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(results);
                    if (work != null)
                    {
                        // Only items whose Spec has a PortworxVolume block pass this filter. Items
                        // with another source, or with no Spec, are skipped here.
                        foreach (var source in work.Items.Where(x => x.Spec?.PortworxVolume != null))
                        {
                            // Duplicates are matched by Uid, ignoring case, and only against
                            // volumes recorded before this call, not against pResults. For
                            // example, with "ABC" already recorded and incoming Uids "abc" and
                            // "def", "abc" is skipped and a new record is built for "def".
                            if (_info.KubernetesInformation.PortworxVolumePersistentVolumes.Any(x =>
                                    x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Informational,
                                    $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Informational,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesPortworxPersistentVolume for {source.Metadata?.Name} ...");

                            // AccessMode keeps only the first listed access mode and is null when
                            // the list is missing or empty. CapacityBytes hands the
                            // Capacity.Storage string to KubernetesHelpers with Gigabytes and
                            // Bytes as the units. CreationTime reads Metadata without a null
                            // check, so an item with no Metadata throws and ends the pass through
                            // the catch below.
                            var persistentVolume = new KubernetesPortworxPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                    source?.Spec?.Capacity?.Storage, StorageSizeUnit.Gigabytes,
                                    StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };

                            if (source.Spec?.PortworxVolume != null)
                            {
                                // Emits one telemetry event for each newly recorded volume, tagged
                                // with Type "portworx". Skipped duplicates emit no event.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType",
                                    new Dictionary<string, string>
                                    {
                                        {"Type", "portworx"}
                                    });

                                // VolumeSource is set to a fixed text label. The other three
                                // fields copy the Portworx block's file system type, volume id and
                                // read-only flag.
                                persistentVolume.VolumeSource = "Portworx Volume";
                                persistentVolume.FsType = source.Spec?.PortworxVolume?.FsType;
                                persistentVolume.VolumeID = source.Spec?.PortworxVolume?.VolumeId;
                                persistentVolume.ReadOnly = source.Spec?.PortworxVolume?.ReadOnly;
                            }

                            // Only records that passed the Uid check reach pResults.
                            pResults.Add(persistentVolume);
                        }

                        // This END line is logged only when the output parsed to a non-null root.
                        // It is not logged after the empty-output return or after an exception.
                        Trace.Log(LogLevel.Informational,
                            $"SshAdapter.Kubernetes - END Collecting Portworx Volume PV information for host {_config.Host}...");

                        // This assigns a new list holding the volumes already recorded followed by
                        // the volumes built in this pass. It is reached only when the output parsed to
                        // a non-null root.
                        _info.KubernetesInformation.PortworxVolumePersistentVolumes = _info.KubernetesInformation.PortworxVolumePersistentVolumes.Concat(pResults).ToList();
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged with the host and swallowed, so the caller goes on
                    // and the Portworx list keeps the contents it had before the call.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Portworx Volume for host {_config.Host}...Exception: {e}");
                }
            }
        }

        /// <summary>
        /// Follows the same flow as the Portworx collector, applied to items whose Spec has a
        /// Quobyte block. The results go to QuobyteVolumePersistentVolumes.
        /// </summary>
        private async Task CheckForQuobyteVolume(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Informational,
                $"SshAdapter.Kubernetes - START Collecting Quobyte Volume PV data for host {_config.Host}...");

            var pResults = new List<KubernetesQuobytePersistentVolume>();
            // Issues its own kubectl call instead of reusing earlier output, so the full PV
            // listing is fetched once for each volume kind.
            var results = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken,
                SshExecOptions.Optional);

            // Empty or whitespace output leaves the Quobyte list unchanged and logs only the START
            // line.
            if (!string.IsNullOrWhiteSpace(results))
            {
                try
                {
                    // As in the Portworx collector, one try block covers the whole pass, and any
                    // failure drops every record built so far.
                    var work = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(results);
                    if (work != null)
                    {
                        // Only items with a Quobyte block are mapped here.
                        foreach (var source in work.Items.Where(x => x.Spec?.Quobyte != null))
                        {
                            // Uids are compared, ignoring case, only with
                            // QuobyteVolumePersistentVolumes. A volume recorded under another
                            // kind's list is not matched here.
                            if (_info.KubernetesInformation.QuobyteVolumePersistentVolumes.Any(x =>
                                    x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Informational,
                                    $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Informational,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesQuobytePersistentVolume for {source.Metadata?.Name} ...");

                            // The common fields are mapped the same way as in the Portworx and RBD
                            // collectors, including reading Metadata.CreationTimestamp directly
                            // and taking only the first access mode.
                            var persistentVolume = new KubernetesQuobytePersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                    source?.Spec?.Capacity?.Storage, StorageSizeUnit.Gigabytes,
                                    StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };

                            if (source.Spec?.Quobyte != null)
                            {
                                // Adds one telemetry event per new Quobyte volume, with Type
                                // "quobyte".
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType",
                                    new Dictionary<string, string>
                                    {
                                        {"Type", "quobyte"}
                                    });

                                // Besides the volume id and read-only flag, a Quobyte record also
                                // carries the group, tenant and volume name from the Quobyte
                                // block.
                                persistentVolume.VolumeSource = "Quobyte Volume";
                                persistentVolume.Group = source.Spec?.Quobyte?.Group;
                                persistentVolume.VolumeID = source.Spec?.Quobyte?.VolumeId;
                                persistentVolume.Tenant = source.Spec?.Quobyte?.Tenant;
                                persistentVolume.Volume = source.Spec?.Quobyte?.Volume;
                                persistentVolume.ReadOnly = source.Spec?.Quobyte?.ReadOnly;
                            }

                            // Records that reach this point passed the Uid check against the
                            // Quobyte list.
                            pResults.Add(persistentVolume);
                        }

                        // Logged only after a successful parse to a non-null root.
                        Trace.Log(LogLevel.Informational,
                            $"SshAdapter.Kubernetes - END Collecting Quobyte Volume PV information for host {_config.Host}...");

                        // This adds the volumes built in this pass to the recorded Quobyte list.
                        _info.KubernetesInformation.QuobyteVolumePersistentVolumes = _info.KubernetesInformation.QuobyteVolumePersistentVolumes.Concat(pResults).ToList();
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged and swallowed, so the Quobyte list keeps what it
                    // held before this call.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Quobyte Volume for host {_config.Host}...Exception: {e}");
                }
            }
        }

        /// <summary>
        /// Follows the same flow for items whose Spec has an RBD block, recording them in
        /// RbdVolumePersistentVolumes and tagging each record with clusterIp.
        /// </summary>
        private async Task CheckForRbdVolume(IProgress<IProgressDetails> progress, CancellationToken cancellationToken,
            string clusterIp)
        {
            Trace.Log(LogLevel.Informational,
                $"SshAdapter.Kubernetes - START Collecting Rdb Volume PV data for host {_config.Host}...");

            var pResults = new List<KubernetesRbdPersistentVolume>();

            // The same kubectl and jq command runs again here, with SshExecOptions.Optional and
            // the caller's token.
            var results = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken,
                SshExecOptions.Optional);

            // Empty or whitespace output leaves the RBD list unchanged.
            if (!string.IsNullOrWhiteSpace(results))
            {
                try
                {
                    // A deserialization or mapping failure anywhere in the pass jumps to the
                    // catch, and no RBD records from this call are kept.
                    var work = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(results);
                    if (work != null)
                    {
                        // Only items with an RBD block in their Spec are considered.
                        foreach (var source in work.Items.Where(x => x.Spec?.RBD != null))
                        {
                            // Duplicates are found by Uid, ignoring case, and only among the RBD
                            // volumes recorded before this call. Repeats within one output are not
                            // filtered.
                            if (_info.KubernetesInformation.RbdVolumePersistentVolumes.Any(x =>
                                    x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Informational,
                                    $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Informational,
                                $"SshAdapter.Kubernetes - Starting to build KubernetesRelatedPersistentVolume for {source.Metadata?.Name} ...");

                            // The common fields are built exactly as in the other two collectors,
                            // so changes to one mapping usually need to be mirrored in the others.
                            var persistentVolume = new KubernetesRbdPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode,
                                Phase = source.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                    source?.Spec?.Capacity?.Storage, StorageSizeUnit.Gigabytes,
                                    StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };

                            if (source.Spec?.RBD != null)
                            {
                                // One telemetry event per new RBD volume, with Type "rbd".
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType",
                                    new Dictionary<string, string>
                                    {
                                        {"Type", "rbd"}
                                    });

                                // An RBD record carries the most source-specific data of the
                                // three: the file system type, image, keyring, pool, read-only
                                // flag, user and monitor list. Monitors is assigned the value
                                // taken from the deserialized item.
                                persistentVolume.VolumeSource = "RBD Volume";
                                persistentVolume.FsType = source.Spec?.RBD?.FsType;
                                persistentVolume.Image = source.Spec?.RBD?.Image;
                                persistentVolume.Keyring = source.Spec?.RBD?.Keyring;
                                persistentVolume.Pool = source.Spec?.RBD?.Pool;
                                persistentVolume.ReadOnly = source.Spec?.RBD?.ReadOnly;
                                persistentVolume.User = source.Spec?.RBD?.User;
                                persistentVolume.Monitors = source?.Spec?.RBD?.Monitors;
                            }

                            // Added only after passing the Uid check against the RBD list.
                            pResults.Add(persistentVolume);
                        }

                        // Logged only after a successful parse to a non-null root.
                        Trace.Log(LogLevel.Informational,
                            $"SshAdapter.Kubernetes - END Collecting Rbd Volume PV information for host {_config.Host}...");

                        // This adds the volumes built in this pass to the recorded RBD list.
                        _info.KubernetesInformation.RbdVolumePersistentVolumes = _info.KubernetesInformation.RbdVolumePersistentVolumes.Concat(pResults).ToList();
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged with the host and swallowed, so the RBD list keeps
                    // its contents from before the call.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Rdb Volume for host {_config.Host}...Exception: {e}");
                }
            }
        }
        #endregion
    }
}
