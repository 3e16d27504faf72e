/*
 * Gathers Kubernetes persistent volumes backed by FlexVolume, Fibre Channel and Cinder sources
 * over SSH and merges them into the adaptor's collected Kubernetes information. Each of the three
 * methods runs the same kubectl query piped through jq, deserializes the JSON volume list, keeps
 * only volumes whose spec carries its own source section, and maps common and source-specific
 * fields into a domain record tagged with the given cluster address. A volume whose Uid already
 * appears in that method's stored collection reuses the stored record instead of being rebuilt.
 * Each method then puts the stored records ahead of this pass's list and assigns the result back
 * to its own collection, logging and swallowing any parsing or mapping exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Builds FlexVolume records and replaces the stored FlexVolume collection with the merged
        /// list; when the command output is empty or whitespace, or parsing or mapping throws, the
        /// stored collection is left as it was.
        /// </summary>
        private async Task GetKubernetesPersistentFlexVolumeInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            {
                this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting Flex Volume PV data for host {this._config.Host}...");

                var flexPvList = new List<KubernetesFlexVolumePersistentVolume>();

                // The query returns every PersistentVolume; the FlexVolume filter is applied after
                // parsing. The await sits before the try, so an exception from the command itself
                // is not caught by the handler below and reaches the caller.
                var flexVolPvOutput = await Connector.ExecuteCommand($"kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken, SshExecOptions.Optional, 30);

                // Empty or whitespace output skips parsing and merging entirely, so no new records
                // are added on this pass.
                if (!string.IsNullOrWhiteSpace(flexVolPvOutput))
                {
                    try
                    {
                        // Despite the variable name, this root holds volumes of every source type;
                        // the Where below narrows them to FlexVolume ones.
                        var fibreChannelPvRoot = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(flexVolPvOutput);

                        if (fibreChannelPvRoot != null)
                        {
                            // A missing spec counts as having no FlexVolume section, so such items
                            // are dropped here rather than throwing.
                            foreach (var item in fibreChannelPvRoot.Items.Where(x => x.Spec?.FlexVolume != null))
                            {

                                // Matches by Uid, ignoring case, against records kept from earlier
                                // passes; a match reuses the stored record as is, so its fields
                                // are not refreshed and no telemetry event is sent for it.
                                if (this._info.KubernetesInformation.FlexVolumePersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                                {
                                    // Skip this item because its already been scanned
                                    flexPvList.Add(this._info.KubernetesInformation.FlexVolumePersistentVolumes.First(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)));
                                    this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                    continue;
                                }

                                this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesFlexVolumePersistentVolume for {item.Metadata?.Name} ...");

                                // From here the record is built only from the parsed item and the
                                // clusterIp argument; nothing from the stored collection is read.
                                var newFlexPv = new KubernetesFlexVolumePersistentVolume();
                                newFlexPv.PersistentVolumeName = item.Metadata?.Name;
                                newFlexPv.CreationTime = item.Metadata.CreationTimestamp;
                                newFlexPv.Uid = item.Metadata?.Uid;
                                newFlexPv.Cluster = clusterIp;
                                // Only the first listed access mode is kept; a missing or empty
                                // list gives null.
                                newFlexPv.AccessMode = item.Spec?.AccessModes?.FirstOrDefault();
                                newFlexPv.VolumeMode = item.Spec?.VolumeMode;
                                newFlexPv.Phase = item.Status?.Phase;
                                // The raw capacity string from the spec is turned into a byte
                                // count by the shared helper, the same conversion the other two
                                // passes use.
                                newFlexPv.CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item?.Spec?.Capacity?.Storage);
                                newFlexPv.StorageClassName = item.Spec?.StorageClassName;
                                newFlexPv.ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy;
                                newFlexPv.Pvc = item.Spec?.ClaimRef?.Name;
                                newFlexPv.PvcNameSpace = item.Spec?.ClaimRef?.Namespace;
                                newFlexPv.PvcUid = item.Spec?.ClaimRef?.Uid;

                                if (item.Spec?.FlexVolume != null)
                                {
                                    // Sends one telemetry event for each newly built volume,
                                    // tagged with its source type.
                                    this.Session.Telemetry.AddEvent("GenericCollectionStats",
                                        "K8PersistentVolumeType",
                                        new Dictionary<string, string>
                                        {
                                            { "Type", "flexVolume" }
                                        });

                                    newFlexPv.VolumeSource = "FlexVolume";
                                    newFlexPv.FsType = item.Spec?.FlexVolume.FsType;
                                    newFlexPv.Driver = item.Spec?.FlexVolume.Driver;
                                    newFlexPv.ReadOnly = item.Spec?.FlexVolume.ReadOnly;
                                }

                                // New records are appended in the order the query returned them.
                                flexPvList.Add(newFlexPv);
                            }

                            this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - END Collecting FlexVolume PV information for host {this._config.Host}...");

                            // Stored records go to the front: with a stored collection of [A] and
                            // a pass that finds only a new volume B, the result is [A, B]. Records
                            // absent from this pass's output are therefore kept.
                            flexPvList.InsertRange(0, this._info.KubernetesInformation.FlexVolumePersistentVolumes);
                            // The collection is replaced only after the whole loop finishes, so an
                            // exception partway through leaves the stored FlexVolume records
                            // untouched.
                            this._info.KubernetesInformation.FlexVolumePersistentVolumes = flexPvList;
                        }
                    }
                    catch (Exception e)
                    {
                        // The error is logged with the host and swallowed, so the returned task
                        // completes normally and the other passes can still run.
                        this.Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Flex Volume for host {this._config.Host}...Exception: {e}");
                    }
                }
            }
        }

        /// <summary>
        /// Follows the FlexVolume pass step by step but keeps volumes with a Fibre Channel section
        /// and adds LUN, target WWNs and WWIDs; it reads and replaces only the Fibre Channel
        /// collection.
        /// </summary>
        private async Task GetKubernetesPersistentFibreChannelInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            {
                this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting Fibre Channel PV data for host {this._config.Host}...");

                var fibreChannelPvList = new List<KubernetesFibreChannelPersistentVolume>();

                // Runs the same query again instead of reusing earlier output; as before, the
                // command sits outside the try, so its failures are not caught here.
                var fibreChannelPvOutput = await Connector.ExecuteCommand($"kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken, SshExecOptions.Optional, 30);

                if (!string.IsNullOrWhiteSpace(fibreChannelPvOutput))
                {
                    try
                    {
                        var fibreChannelPvRoot = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(fibreChannelPvOutput);

                        if (fibreChannelPvRoot != null)
                        {
                            // Items without a spec or without a Fibre Channel section are filtered
                            // out before the Uid check.
                            foreach (var item in fibreChannelPvRoot.Items.Where(x => x.Spec?.FibreChannel != null))
                            {

                                // A volume is matched by Uid, ignoring case, against those already
                                // stored. A match keeps its stored record and sends no telemetry.
                                if (this._info.KubernetesInformation.FibreChannelPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                                {
                                    // Skip this item because its already been scanned
                                    fibreChannelPvList.Add(this._info.KubernetesInformation.FibreChannelPersistentVolumes.First(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)));
                                    this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                    continue;
                                }

                                this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesFibreChannelPersistentVolume for {item.Metadata?.Name} ...");

                                // Common fields are mapped exactly as in the FlexVolume pass, so a
                                // change to one mapping usually needs the same change in all three
                                // methods.
                                var newFibrePv = new KubernetesFibreChannelPersistentVolume();
                                newFibrePv.PersistentVolumeName = item.Metadata?.Name;
                                newFibrePv.CreationTime = item.Metadata.CreationTimestamp;
                                newFibrePv.Uid = item.Metadata?.Uid;
                                newFibrePv.Cluster = clusterIp;
                                newFibrePv.AccessMode = item.Spec?.AccessModes?.FirstOrDefault();
                                newFibrePv.VolumeMode = item.Spec?.VolumeMode;
                                newFibrePv.Phase = item.Status?.Phase;
                                newFibrePv.CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item?.Spec?.Capacity?.Storage);
                                newFibrePv.StorageClassName = item.Spec?.StorageClassName;
                                newFibrePv.ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy;
                                newFibrePv.Pvc = item.Spec?.ClaimRef?.Name;
                                newFibrePv.PvcNameSpace = item.Spec?.ClaimRef?.Namespace;
                                newFibrePv.PvcUid = item.Spec?.ClaimRef?.Uid;

                                if (item.Spec?.FibreChannel != null)
                                {
                                    // One event per newly built Fibre Channel volume; reused
                                    // stored records send none.
                                    this.Session.Telemetry.AddEvent("GenericCollectionStats",
                                        "K8PersistentVolumeType",
                                        new Dictionary<string, string>
                                        {
                                            { "Type", "fibreChannel" }
                                        });

                                    newFibrePv.VolumeSource = "FibreChannel";
                                    newFibrePv.FsType = item.Spec?.FibreChannel.FsType;
                                    // LUN, target WWNs and WWIDs are copied as the JSON model
                                    // delivered them, with no checking or conversion here.
                                    newFibrePv.Lun = item.Spec?.FibreChannel.Lun;
                                    newFibrePv.ReadOnly = item.Spec?.FibreChannel.ReadOnly;
                                    newFibrePv.TargetWWNs = item.Spec?.FibreChannel.TargetWwns;
                                    newFibrePv.WWIDS = item.Spec?.FibreChannel.Wwids;
                                }

                                fibreChannelPvList.Add(newFibrePv);
                            }

                            this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - END Collecting FibreChannel PV information for host {this._config.Host}...");

                            // Same front-insertion merge as the FlexVolume pass, reached only when
                            // the parsed root is not null; a null root leaves the collection as it
                            // was.
                            fibreChannelPvList.InsertRange(0, this._info.KubernetesInformation.FibreChannelPersistentVolumes);
                            this._info.KubernetesInformation.FibreChannelPersistentVolumes = fibreChannelPvList;
                        }
                    }
                    catch (Exception e)
                    {
                        // Logged and swallowed; the Fibre Channel collection keeps its previous
                        // contents.
                        this.Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Fibre Channel for host {this._config.Host}...Exception: {e}");
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same flow for Cinder-backed volumes, adding the Cinder volume id; it reads
        /// and replaces only the Cinder collection.
        /// </summary>
        private async Task GetKubernetesPersistentCinderInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            {
                this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting Cinder PV data for host {this._config.Host}...");

                var cinderPvList = new List<KubernetesCinderPersistentVolume>();
                
                // Same query as the other two passes, again awaited outside the try.
                var cinderPvOutput = await Connector.ExecuteCommand($"kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken, SshExecOptions.Optional, 30);

                if (!string.IsNullOrWhiteSpace(cinderPvOutput))
                {
                    try
                    {
                        // Input that is the JSON literal null yields a null root; the loop is then
                        // skipped but the merge below still runs on an empty list, so the
                        // collection is reassigned with just its stored records.
                        var cinderPvRoot = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(cinderPvOutput);

                        if (cinderPvRoot != null)
                        {
                            // Items without a spec or without a Cinder section never reach the Uid
                            // check.
                            foreach (var item in cinderPvRoot.Items.Where(x => x.Spec?.Cinder != null))
                            {
                                // Uid match ignoring case; a matching stored record is reused
                                // without rebuilding its fields and without a telemetry event.
                                if (this._info.KubernetesInformation.CinderPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                                {
                                    // Skip this item because its already been scanned
                                    cinderPvList.Add(this._info.KubernetesInformation.CinderPersistentVolumes.First(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)));
                                    this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                    continue;
                                }

                                this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesCinderPersistentVolume for {item.Metadata?.Name} ...");

                                // Common fields are filled the same way as in the other two
                                // passes, with the given cluster address.
                                var newCinderPv = new KubernetesCinderPersistentVolume();
                                newCinderPv.PersistentVolumeName = item.Metadata?.Name;
                                newCinderPv.CreationTime = item.Metadata.CreationTimestamp;
                                newCinderPv.Uid = item.Metadata?.Uid;
                                newCinderPv.Cluster = clusterIp;
                                newCinderPv.AccessMode = item.Spec?.AccessModes?.FirstOrDefault();
                                newCinderPv.VolumeMode = item.Spec?.VolumeMode;
                                newCinderPv.Phase = item.Status?.Phase;
                                newCinderPv.CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item?.Spec?.Capacity?.Storage);
                                newCinderPv.StorageClassName = item.Spec?.StorageClassName;
                                newCinderPv.ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy;
                                newCinderPv.Pvc = item.Spec?.ClaimRef?.Name;
                                newCinderPv.PvcNameSpace = item.Spec?.ClaimRef?.Namespace;
                                newCinderPv.PvcUid = item.Spec?.ClaimRef?.Uid;

                                if (item.Spec?.Cinder != null)
                                {
                                    // One event per newly built Cinder volume.
                                    this.Session.Telemetry.AddEvent("GenericCollectionStats",
                                        "K8PersistentVolumeType",
                                        new Dictionary<string, string>
                                        {
                                            { "Type", "cinder" }
                                        });

                                    newCinderPv.VolumeSource = "Cinder";
                                    newCinderPv.FsType = item.Spec?.Cinder.FsType;
                                    // The Cinder volume id is copied straight from the spec.
                                    newCinderPv.VolumeId = item.Spec?.Cinder.VolumeId;
                                    newCinderPv.ReadOnly = item.Spec?.Cinder.ReadOnly;
                                }

                                cinderPvList.Add(newCinderPv);
                            }
                        }
                        // This step sits outside the null check on the parsed root, and keeps
                        // the stored Cinder records ahead of this pass's.
                        this.Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - END Collecting Cinder PV information for host {this._config.Host}...");

                        cinderPvList.InsertRange(0, this._info.KubernetesInformation.CinderPersistentVolumes);
                        // Reached only if nothing in the try threw, so a failure while mapping any
                        // item keeps the earlier Cinder records unchanged.
                        this._info.KubernetesInformation.CinderPersistentVolumes = cinderPvList;
                    }
                    catch (Exception e)
                    {
                        // Logs the error with the host and lets the task complete normally,
                        // leaving the Cinder collection as it was before this pass.
                        this.Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Cinder for host {this._config.Host}...Exception: {e}");
                    }
                }
            }
        }
    }
}
