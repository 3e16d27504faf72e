/*
 * Collects Kubernetes persistent volumes backed by Portworx or Quobyte by running kubectl through
 * the SSH connector and parsing the JSON it prints. Each method runs the listing command on its
 * own and keeps only items whose spec has its own volume source. It skips any item whose UID is
 * already in the matching list on _info.KubernetesInformation and maps the rest into flat records
 * tagged with the given cluster address. For every record built it sends one telemetry event
 * naming the volume type, then appends the new records to the list on _info. Parse and mapping
 * failures are caught and logged inside each method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.ReplicaSets;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Telemetry;
using GartaTro.Ssh.Client;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : GartaTro.Collector.Next.AssetType.AssetAdaptorBase
    {
        /// <summary>
        /// Fetches every PV in the cluster and records those that declare a Portworx volume source.
        /// clusterIp is copied unchanged into each record's Cluster field.
        /// </summary>
        private async Task CollectPortworxVolumePersistentVolumesAsync(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Info,
               $"SshAdapter.Kubernetes - START Collecting Portworx Volume PV data for host {this._config.Host}...");

            // Holds only the records built in this call, which are appended to the stored Portworx
            // list once the loop completes.
            var persistenVolume = new List<KubernetesPortworxPersistentVolume>();
            // The command prints the whole PersistentVolume list as JSON, and piping it through jq
            // -c compacts it to one line before it comes back as a string. Progress and
            // cancellation go straight to the connector.
            var response = await this.Connector.ExecuteCommand(
                    this.CommandFactory.CreateElevatedCommand(
                        "kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None)
                , progress, cancellationToken);

            
            // Empty or whitespace-only output skips all parsing, so nothing is logged as an error
            // and the stored list keeps its earlier value.
            if (!string.IsNullOrWhiteSpace(response))
            {
                // Any exception raised here, from malformed JSON or from a member dereferenced
                // during mapping, is caught below and logged instead of reaching the caller.
                try
                {
                    var pvData = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(response);
                    // Newtonsoft returns null for input such as the literal null. In that case
                    // nothing is stored and no END message is logged.
                    if (pvData != null)
                    {
                        // Deferred filter, so each item is tested as the loop enumerates it. An
                        // item with no Spec is dropped by the null-conditional check.
                        var portworkVolumes = pvData.Items.Where(x => x.Spec?.PortworxVolume != null);
                        foreach (var portworkVolume in portworkVolumes)
                        {
                            // Deduplicates by UID against the list already on _info, ignoring
                            // case, so "ABC-1" matches "abc-1". A skipped item produces no record
                            // and no telemetry event.
                            if (this._info.KubernetesInformation.PortworxVolumePersistentVolumes.Any(x =>
                                    x.Uid.Equals(portworkVolume.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                this.Trace.Log(LogLevel.Info,
                                    $"SshAdapter.Kubernetes - detected this item {portworkVolume.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }


                            this.Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - Starting to build KubernetesPortworxPersistentVolume for {portworkVolume.Metadata?.Name} ...");

                            // Every lookup is null-conditional, so a missing Metadata, Spec,
                            // Status or ClaimRef leaves that property null rather than throwing.
                            // AccessMode keeps only the first listed mode: [ReadWriteOnce,
                            // ReadOnlyMany] gives ReadWriteOnce, and an empty or absent list gives
                            // null. Capacity goes to the helper with GiB as the source unit and
                            // Bytes as the target.
                            var persistenVol = new KubernetesPortworxPersistentVolume
                            {
                                PersistentVolumeName = portworkVolume.Metadata?.Name,
                                CreationTime = portworkVolume.Metadata?.CreationTimestamp,
                                Uid = portworkVolume.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = portworkVolume.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = portworkVolume.Spec?.VolumeMode,
                                Phase = portworkVolume.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                    portworkVolume.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B),
                                StorageClassName = portworkVolume.Spec?.StorageClassName,
                                ReclaimPolicy = portworkVolume.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = portworkVolume.Spec?.ClaimRef?.Name,
                                PvcNameSpace = portworkVolume.Spec?.ClaimRef?.Namespace,
                                PvcUid = portworkVolume.Spec?.ClaimRef?.Uid,
                            };

                            //PV Types
                            if (portworkVolume.Spec?.PortworxVolume != null)
                            {
                                // Sends one event per record built, with GenericCollectionStats,
                                // K8PersistentVolumeType and a Type property of portworx.
                                this.Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType",
                                    new Dictionary<string, string> { { "Type", "portworx" } });
                                // VolumeSource is a fixed label for this kind. The other three
                                // values come straight from spec.portworxVolume.
                                persistenVol.VolumeSource = "Portworx Volume";
                                persistenVol.FsType = portworkVolume.Spec?.PortworxVolume?.FsType;
                                persistenVol.VolumeID = portworkVolume.Spec?.PortworxVolume?.VolumeId;
                                persistenVol.ReadOnly = portworkVolume.Spec?.PortworxVolume?.ReadOnly;
                            }


                            persistenVolume.Add(persistenVol);
                        }
                        // Reached only when the JSON parsed to a non-null root and every item was
                        // processed without an exception.
                        Trace.Log(LogLevel.Info,
                            $"SshAdapter.Kubernetes - END Collecting Portworx Volume PV information for host {this._config.Host}...");
                        // Assigned only after the loop finishes, so an exception part-way through
                        // leaves the earlier list on _info in place.
                        _info.KubernetesInformation.PortworxVolumePersistentVolumes =
                            (_info.KubernetesInformation.PortworxVolumePersistentVolumes ?? Enumerable.Empty<KubernetesPortworxPersistentVolume>())
                            .Concat(persistenVolume).ToList();
                    }
                }
                catch (Exception e)
                {
                    // The full exception text, including its stack trace, goes to the error log.
                    // The method then returns normally.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Portworx Volume for host {this._config.Host}...Exception: {e}");
                }
            }
        }
        /// <summary>
        /// Same flow as the Portworx collector, but selects PVs whose spec has a quobyte source and
        /// fills the Quobyte-specific fields. It issues its own kubectl call rather than reusing
        /// the earlier output.
        /// </summary>
        private async Task CollectQuobyteVolumePersistentVolumesAsync(IProgress<IProgressDetails> progress,
    CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Info,
               $"SshAdapter.Kubernetes - START Collecting Quobyte Volume PV data for host {this._config.Host}...");

            // Collects only this call's new Quobyte records, which are appended to the stored list
            // at the end.
            var persistenVolume = new List<KubernetesQuobytePersistentVolume>();
            var response = await this.Connector.ExecuteCommand(
                    this.CommandFactory.CreateElevatedCommand(
                        "kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None)
                , progress, cancellationToken);

            
            // Blank output leaves _info untouched and logs nothing beyond the START message.
            if (!string.IsNullOrWhiteSpace(response))
            {
                try
                {
                    // Failures from here through the loop are handled by the catch below, which
                    // only logs them.
                    var pvData = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(response);
                    if (pvData != null)
                    {
                        // Keeps only items with a spec.quobyte section. A PV without Spec is
                        // excluded rather than causing an error.
                        var quobyteVolumes = pvData.Items.Where(item => item.Spec?.Quobyte != null);
                        foreach (var quobyteVolume in quobyteVolumes)
                        {
                            // Skips any PV whose UID, compared ignoring case, is already in the
                            // stored Quobyte list, before any record or telemetry event is made
                            // for it.
                            if (this._info.KubernetesInformation.QuobyteVolumePersistentVolumes.Any(volume =>
                                    volume.Uid.Equals(quobyteVolume.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                this.Trace.Log(LogLevel.Info,
                                    $"SshAdapter.Kubernetes - detected this item {quobyteVolume.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }


                            this.Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - Starting to build KubernetesQuobytePersistentVolume for {quobyteVolume.Metadata?.Name} ...");

                            // Same common-field mapping as for Portworx: null-conditional lookups,
                            // the first access mode only, and capacity passed with GiB as source
                            // and Bytes as target unit.
                            var persistenVol = new KubernetesQuobytePersistentVolume
                            {
                                PersistentVolumeName = quobyteVolume.Metadata?.Name,
                                CreationTime = quobyteVolume.Metadata?.CreationTimestamp,
                                Uid = quobyteVolume.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = quobyteVolume.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = quobyteVolume.Spec?.VolumeMode,
                                Phase = quobyteVolume.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(
                                    quobyteVolume.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B),
                                StorageClassName = quobyteVolume.Spec?.StorageClassName,
                                ReclaimPolicy = quobyteVolume.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = quobyteVolume.Spec?.ClaimRef?.Name,
                                PvcNameSpace = quobyteVolume.Spec?.ClaimRef?.Namespace,
                                PvcUid = quobyteVolume.Spec?.ClaimRef?.Uid,
                            };

                            if (quobyteVolume.Spec?.Quobyte != null)
                            {
                                // Reports the quobyte type once for each new record, so skipped
                                // duplicates are not counted.
                                this.Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType",
                                    new Dictionary<string, string> { { "Type", "quobyte" } });
                                persistenVol.VolumeSource = "Quobyte Volume";
                                // Group, VolumeID, Tenant, Volume and ReadOnly are read directly
                                // from spec.quobyte alongside the fixed VolumeSource label.
                                persistenVol.Group = quobyteVolume.Spec?.Quobyte?.Group;
                                persistenVol.VolumeID = quobyteVolume.Spec?.Quobyte?.VolumeId;
                                persistenVol.Tenant = quobyteVolume.Spec?.Quobyte?.Tenant;
                                persistenVol.Volume = quobyteVolume.Spec?.Quobyte?.Volume;
                                persistenVol.ReadOnly = quobyteVolume.Spec?.Quobyte?.ReadOnly;
                            }
                            persistenVolume.Add(persistenVol);
                        }
                        Trace.Log(LogLevel.Info,
                            $"SshAdapter.Kubernetes - END Collecting Quobyte Volume PV information for host {this._config.Host}...");
                        // Extends the stored Quobyte list only after every item is processed. A
                        // failure mid-loop leaves the earlier list untouched.
                        _info.KubernetesInformation.QuobyteVolumePersistentVolumes =
                            (_info.KubernetesInformation.QuobyteVolumePersistentVolumes ?? Enumerable.Empty<KubernetesQuobytePersistentVolume>())
                            .Concat(persistenVolume).ToList();
                    }
                }
                catch (Exception e)
                {
                    // Logged with the full exception text. The exception is not rethrown, so the
                    // caller sees a normal completion.
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Quobyte Volume for host {this._config.Host}...Exception: {e}");
                }
            }
        }
    }
}
