/*
 * Collects Kubernetes persistent volumes of three source kinds (local, NFS and GCE persistent
 * disk) from a cluster reached through the adaptor's Connector, and stores them on
 * _info.KubernetesInformation. Each public method runs the same kubectl command on its own,
 * deserializes the JSON list with Newtonsoft, keeps only the items of its own source kind, skips
 * items whose Uid is already stored, and builds a model from the common fields plus the
 * source-specific ones. New entries are appended to the matching list only after the loop ends.
 * The methods share only _info, _config, Connector, Session and Trace, so they can run in any
 * order. Parse errors are logged and swallowed, which leaves the stored list unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel.Configuration;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using Newtonsoft.Json;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumeClaims;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Containers;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {

        /// <summary>
        /// Adds each local-source persistent volume reported by the cluster to
        /// LocalPersistentVolumes and tags it with clusterIp, skipping volumes already stored by an
        /// earlier call.
        /// </summary>
        public async Task TraceKubernetesLocalPersistentVolumeAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - START Collecting Local PV data for host {_config.Host}...");

            //LOCAL PV
            var localPv = new List<KubernetesLocalPersistentVolume>();

            // The command runs outside the try block, so failures or cancellation from
            // Connector.ExecuteCommand reach the caller and are not logged here; jq -c compacts
            // the kubectl JSON before it comes back as a string.
            var pvJsonAll = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                        progress, cancellationToken).ConfigureAwait(false);

            // Empty or whitespace-only output is treated as no data: nothing is logged, no END
            // trace is written and the stored list is left untouched.
            if (!string.IsNullOrWhiteSpace(pvJsonAll))
            {
                try
                {
                    // Malformed JSON throws here and is handled by the catch below.
                    var pvsAll = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvJsonAll);

                    // DeserializeObject yields null for a JSON null literal; in that case the
                    // method ends silently without the END trace.
                    if (pvsAll != null)
                    {
                        // Only items whose spec carries a Local source pass; NFS and GCE volumes
                        // from the same output are handled by the sibling methods.
                        foreach (var source in pvsAll.Items.Where(x => x.Spec?.Local != null))
                        {
                            // The duplicate check looks only at volumes stored before this call,
                            // not at those gathered earlier in this loop, because localPv is
                            // merged after the loop. The comparison ignores case, so a stored Uid
                            // "ABC-1" causes a reported "abc-1" to be skipped. An item without a
                            // Uid never matches and is never skipped.
                            if (_info.KubernetesInformation.LocalPersistentVolumes.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - Starting to build KubernetesLocalPersistentVolume for {source.Metadata?.Name} ...");
                            // Only the first declared access mode is kept. The Pvc fields stay
                            // null when the volume has no claimRef, that is, when no claim is
                            // bound to it. CapacityBytes comes from the helper, which reads the
                            // storage string with GiB and Bytes as its unit arguments.
                            var localPersistentVolume = new KubernetesLocalPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name ?? null,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid ?? null,
                                Cluster = clusterIp ?? null,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode ?? null,
                                Phase = source.Status?.Phase ?? null,

                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName ?? null,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy ?? null,

                                // Bidirectional Association
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };

                            // Because of the filter above this is true for every item reaching
                            // this point, so one telemetry event is sent for each newly built
                            // volume.
                            if (source.Spec?.Local != null)
                            {

                                // The event is sent before the item is added, so if a later item
                                // throws, events for the discarded earlier items have already been
                                // sent.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>
                                {
                                    { "Type", "local" }
                                });

                                localPersistentVolume.VolumeSource = "Local";
                                localPersistentVolume.FsType = source.Spec?.Local?.FsType;
                                localPersistentVolume.Path = source.Spec?.Local?.Path;
                            }
                            localPv.Add(localPersistentVolume);
                        }
                        // This is reached only when the whole loop finished without an exception.
                        Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - END Collecting Local PV information for host {_config.Host}...");
                        // Concat with ToList assigns a new list instance instead of adding in
                        // place, so code holding the old list reference does not see the new
                        // entries.
                        _info.KubernetesInformation.LocalPersistentVolumes = _info.KubernetesInformation.LocalPersistentVolumes.Concat(localPv).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while parsing or building drops every volume gathered in this
                    // call, because the merge above is never reached.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Local for host {_config.Host}...Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Works the same way as the local variant, but for NFS-backed volumes, which it adds to
        /// NfsPersistentVolumes.
        /// </summary>
        public async Task TraceKubernetesNfsPersistentVolumeAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - START Collecting NFS PV data for host {_config.Host}...");

            //NFS PV
            var nfsPv = new List<KubernetesNfsPersistentVolume>();

            // Runs the same kubectl query again rather than reusing output from the local or GCE
            // methods, so each method's data reflects the cluster state at its own call time.
            var pvJsonAll = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c ",
                        progress, cancellationToken).ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(pvJsonAll))
            {
                try
                {
                    // JSON errors here, and in the loop below, go to the catch at the end of the
                    // method and leave NfsPersistentVolumes unchanged.
                    var pvsAll = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvJsonAll);

                    if (pvsAll != null)
                    {
                        // Only items whose spec has the Nsf source object set are processed.
                        foreach (var source in pvsAll.Items.Where(x => x.Spec?.Nsf != null))
                        {
                            // The check runs against previously stored NFS volumes only and
                            // ignores case, the same rule as in the local variant.
                            if (_info.KubernetesInformation.NfsPersistentVolumes.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - Starting to build KubernetesNfsPersistentVolume for {source.Metadata?.Name} ...");
                            // The common fields are filled exactly as in the local variant.
                            var nfsPersistentVolume = new KubernetesNfsPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name ?? null,
                                CreationTime = source.Metadata?.CreationTimestamp,
                                Uid = source.Metadata?.Uid ?? null,
                                Cluster = clusterIp ?? null,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode ?? null,
                                Phase = source.Status?.Phase ?? null,

                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName ?? null,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy ?? null,

                                // Bidirectional Association
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };

                            // Given the filter, this always holds; the NFS-specific export Path
                            // and Server are copied from the Nsf object, and there is no FsType
                            // for this kind.
                            if (source.Spec?.Nsf != null)
                            {

                                // Sends one telemetry event with Type "nfs" for each newly built
                                // volume.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>
                                {
                                    { "Type", "nfs" }
                                });

                                nfsPersistentVolume.VolumeSource = "Nfs";
                                nfsPersistentVolume.Path = source.Spec?.Nsf?.Path;
                                nfsPersistentVolume.Server = source.Spec?.Nsf?.Server;
                            }
                            nfsPv.Add(nfsPersistentVolume);
                        }
                        // Written only after the loop completes, just before the merge.
                        Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - END Collecting NFS PV information for host {_config.Host}...");
                        // Replaces the list with a new instance holding the old entries followed
                        // by the new ones.
                        _info.KubernetesInformation.NfsPersistentVolumes = _info.KubernetesInformation.NfsPersistentVolumes.Concat(nfsPv).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // Logs and swallows the error; volumes gathered in this call are discarded.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: NFS for host {_config.Host}...Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Works the same way as the local variant, but for GCE persistent-disk volumes, which it
        /// adds to GceDiskPersistentVolumes.
        /// </summary>
        public async Task TraceKubernetesGceDiskPersistentVolumeAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - START Collecting GCE Disk PV data for host {_config.Host}...");

            //GCE DISK
            var gcePv = new List<KubernetesGceDiskPersistentVolume>();

            // Runs its own copy of the kubectl query; as in the siblings, failures here propagate
            // to the caller instead of being logged.
            var pvJsonAll = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
                        progress, cancellationToken).ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(pvJsonAll))
            { 
                try
                {
                    // Parse failures go to the catch below and leave the GCE list unchanged.
                    var pvsAll = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(pvJsonAll);

                    if (pvsAll != null)
                    {
                        // Only items with a GcePersistentDisk source are processed.
                        foreach (var source in pvsAll.Items.Where(x => x.Spec?.GcePersistentDisk != null))
                        {
                            // The check matches Uids against previously stored GCE volumes only,
                            // ignoring case.
                            if (_info.KubernetesInformation.GceDiskPersistentVolumes.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }

                            Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - Starting to build KubernetesGceDiskPersistentVolume for {source.Metadata?.Name} ...");
                            // The common fields are filled exactly as in the local variant.
                            var gcePersistentVolume = new KubernetesGceDiskPersistentVolume
                            {
                                PersistentVolumeName = source.Metadata?.Name ?? null,
                                CreationTime = source.Metadata.CreationTimestamp,
                                Uid = source.Metadata?.Uid ?? null,
                                Cluster = clusterIp ?? null,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = source.Spec?.VolumeMode ?? null,
                                Phase = source.Status?.Phase ?? null,

                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName ?? null,
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy ?? null,

                                // Bidirectional Association
                                Pvc = source.Spec?.ClaimRef?.Name,
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                PvcUid = source.Spec?.ClaimRef?.Uid
                            };

                            // Always true for items that passed the filter; the disk-specific
                            // fields are filled inside this branch.
                            if (source.Spec?.GcePersistentDisk != null)
                            {

                                // Sends one telemetry event with Type "gce" for each newly built
                                // volume.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string>
                                {
                                    { "Type", "gce" }
                                });

                                // PdName, Partition and ReadOnly are copied as they are, so any of
                                // them stays null when the disk spec leaves it out.
                                gcePersistentVolume.VolumeSource = "GCE Disk";
                                gcePersistentVolume.FsType = source.Spec?.GcePersistentDisk?.FsType;
                                gcePersistentVolume.PdName = source.Spec?.GcePersistentDisk?.PdName;
                                gcePersistentVolume.Partition = source.Spec?.GcePersistentDisk?.Partition;
                                gcePersistentVolume.ReadOnly = source.Spec?.GcePersistentDisk?.ReadOnly;
                            }
                            // Collected locally and merged only after the loop, so a failure
                            // part-way through stores none of this call's GCE volumes.
                            gcePv.Add(gcePersistentVolume);
                        }
                        Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - END Collecting GCE Disk PV information for host {_config.Host}...");
                        // Replaces GceDiskPersistentVolumes with a new list of the old entries
                        // followed by the new ones.
                        _info.KubernetesInformation.GceDiskPersistentVolumes = _info.KubernetesInformation.GceDiskPersistentVolumes.Concat(gcePv).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // Logs the error with the host and swallows it; the caller gets no signal that
                    // the GCE parse failed.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: GCE Disk for host {_config.Host}...Exception: {ex}");
                }
            }
        }
    }
}
