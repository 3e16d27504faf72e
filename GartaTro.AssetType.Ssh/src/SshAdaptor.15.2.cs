/*
 * Gathers Kubernetes PersistentVolume details over SSH for the SshAdaptor partial class. Each of
 * the two collectors runs the same kubectl command, piped through jq, and deserializes the JSON
 * volume list. It keeps only volumes whose spec carries one volume source, vSphere volume or CSI,
 * and skips any whose Uid is already in the matching list under _info.KubernetesInformation. It
 * maps the rest into model objects tagged with the cluster IP, then stores the earlier entries
 * followed by the new ones. A third helper runs ls on a path and returns the entry names.
 */
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Adds vSphere-backed PersistentVolumes to
        /// _info.KubernetesInformation.VSpherePersistentVolumes. Nothing is returned; the only
        /// result is the updated stored list.
        /// </summary>
        async Task CollectVspherePersistentVolumesInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - START Collecting vSphere Volume PV data for host {_config.Host}...");
            var response = new List<KubernetesVSphereVolumePersistentVolume>();

            // jq -c collapses the kubectl JSON into one compact line before it is deserialized. If
            // the output is empty or whitespace, the method does nothing, and the stored list
            // stays as it was.
            var csiPersistentVolumes = await Connector.ExecuteCommand($"kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken, SshExecOptions.Optional, 30);

            if (!string.IsNullOrWhiteSpace(csiPersistentVolumes))
            {
                try
                {
                    // The whole PersistentVolume list is parsed as a single root object. Malformed
                    // JSON throws, which the catch below turns into an error log.
                    var parsedResults = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(csiPersistentVolumes);

                    if (parsedResults != null)
                    {
                        // Volumes without a spec or without a vSphereVolume block are skipped
                        // here, so CSI or other volume types never reach this mapping.
                        foreach (var source in parsedResults.Items.Where(x => x.Spec?.VSphereVolume != null))
                        {
                            //check if the results already contains this one
                            if (_info.KubernetesInformation.VSpherePersistentVolumes.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                // The Uid check compares without regard to case, against entries
                                // stored by earlier runs only, not against items already added to
                                // response in this loop.
                                Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - Starting to build KubernetesVspherePersistentVolume for {source.Metadata?.Name} ...");
                            // Base properties come from metadata, spec and status. Only the first
                            // access mode is kept. The capacity string is converted by
                            // GetSizeValueFromString with GB as the source unit and Bytes as the
                            // target, and stays null when the spec has no capacity.
                            var item = new KubernetesVSphereVolumePersistentVolume
                            {
                                //base class properties
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,//metadata.creationTimestamp
                                Uid = source.Metadata?.Uid, //metadata.uid
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),//spec.acessMode
                                VolumeMode = source.Spec?.VolumeMode,//spec.volumeMode
                                Phase = source.Status?.Phase,//status.phase
                                CapacityBytes = source?.Spec?.Capacity?.Storage.GetSizeValueFromString(StorageSizeUnit.GB, StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName,//spec.storageclass
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy, //spec.persistentvolumereclaimpolicy
                                Pvc = source.Spec?.ClaimRef?.Name, //spec.claimref.name
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace, //spec.claimref.namespace
                                PvcUid = source.Spec?.ClaimRef?.Uid //spec.claimRef.Uid

                            };
                            if (source.Spec?.VSphereVolume != null)
                            {
                                // One telemetry event is recorded for each newly mapped volume, so
                                // skipped duplicates add no events.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string> { { "Type", "vSphere Volume" } });
                                item.VolumeSource = "vSphere Volume";
                                item.FilesystemType = source.Spec?.VSphereVolume?.FsType;
                                item.VolumePath = source.Spec?.VSphereVolume?.VolumePath;
                            }
                            response.Add(item);
                        }
                        // The END message is logged only when parsing produced a non-null root.
                        Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - END Collecting vSphere Volume PV information for host {_config.Host}...");
                        // The stored list is replaced by the earlier entries plus the new ones. This
                        // happens only after every item has been mapped without an exception.
                        response.InsertRange(0, _info.KubernetesInformation.VSpherePersistentVolumes ?? Enumerable.Empty<KubernetesVSphereVolumePersistentVolume>());
                        _info.KubernetesInformation.VSpherePersistentVolumes = response;
                    }
                }
                catch (Exception e)
                {
                    // Any exception from parsing or mapping is logged at Error and swallowed. The
                    // method then returns normally, and the caller continues with the stored list
                    // untouched.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: vSphere Volume for host {_config.Host}...Exception: {e}");
                }
            }
        }

        /// <summary>
        /// Does the same job as the vSphere collector for CSI-backed volumes, storing them in
        /// _info.KubernetesInformation.CsiPersistentVolumes. It issues its own kubectl call, so the
        /// volume list is fetched again rather than shared with the vSphere pass.
        /// </summary>
        async Task CollectCsiPersistentVolumes(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - START Collecting CSI PV data for host {_config.Host}...");
            var response = new List<KubernetesCsiPersistentVolume>();


            // Blank output leaves CsiPersistentVolumes unchanged, as in the vSphere collector.
            var csiPersistentVolumes = await Connector.ExecuteCommand($"kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken, SshExecOptions.Optional, 30);

            if (!string.IsNullOrWhiteSpace(csiPersistentVolumes))
            {
                try
                {
                    var parsedResults = JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(csiPersistentVolumes);

                    if (parsedResults != null)
                    {
                        // Only volumes whose spec has a csi block are mapped here. A volume with
                        // both a csi and a vSphereVolume block would be picked up by both
                        // collectors.
                        foreach (var source in parsedResults.Items.Where(x => x.Spec?.Csi != null))
                        {
                            //check if the results already contains this one
                            if (_info.KubernetesInformation.CsiPersistentVolumes.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                // A duplicate is recognised only by metadata Uid. Two volumes with
                                // the same name but different Uids are both kept.
                                Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - Starting to build KubernetesCsiPersistentVolume for {source.Metadata?.Name} ...");
                            // The shared base properties are mapped exactly as for vSphere
                            // volumes, including the GB-to-Bytes capacity conversion and the
                            // single access mode.
                            var item = new KubernetesCsiPersistentVolume
                            {
                                //base class properties
                                PersistentVolumeName = source.Metadata?.Name,
                                CreationTime = source.Metadata.CreationTimestamp,//metadata.creationTimestamp
                                Uid = source.Metadata?.Uid, //metadata.uid
                                Cluster = clusterIp,
                                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),//spec.acessMode
                                VolumeMode = source.Spec?.VolumeMode,//spec.volumeMode
                                Phase = source.Status?.Phase,//status.phase
                                CapacityBytes = source?.Spec?.Capacity?.Storage.GetSizeValueFromString(StorageSizeUnit.GB, StorageSizeUnit.Bytes),
                                StorageClassName = source.Spec?.StorageClassName,//spec.storageclass
                                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy, //spec.persistentvolumereclaimpolicy
                                Pvc = source.Spec?.ClaimRef?.Name, //spec.claimref.name
                                PvcNameSpace = source.Spec?.ClaimRef?.Namespace, //spec.claimref.namespace
                                PvcUid = source.Spec?.ClaimRef?.Uid //spec.claimRef.Uid

                            };
                            if (source.Spec?.Csi != null)
                            {
                                // The CSI-specific fields come from the csi block: driver, fsType
                                // and volumeHandle directly, and protocol, array ID and volume
                                // group from its volumeAttributes. Any of these is null when
                                // absent.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string> { { "Type", "csi" } });
                                item.VolumeSource = "csi";
                                item.CsiDriver = source.Spec?.Csi?.Driver;
                                item.FilesystemType = source.Spec?.Csi?.FsType;
                                item.Protocol = source.Spec?.Csi?.VolumeAttributes?.Protocol;
                                item.ArrayId = source.Spec?.Csi?.VolumeAttributes?.ArrayID;
                                item.VolumeGroup = source.Spec?.Csi?.VolumeAttributes?.VolumeGroup;
                                item.VolumeHandle = source.Spec?.Csi?.VolumeHandle;
                            }
                            response.Add(item);
                        }
                        Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - END Collecting CSI PV information for host {_config.Host}...");
                        // Earlier entries go first and new ones after them. For example, with 2
                        // stored volumes and 3 CSI volumes returned, one of them already stored, 2
                        // are mapped and the stored list becomes 4 entries with the original 2
                        // first. A null stored list is treated as empty.
                        response.InsertRange(0, _info.KubernetesInformation.CsiPersistentVolumes ?? Enumerable.Empty<KubernetesCsiPersistentVolume>());
                        _info.KubernetesInformation.CsiPersistentVolumes = response;
                    }
                }
                catch (Exception e)
                {
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type CSI for host {_config.Host}...Exception: {e}");
                }
            }
        }

        /// <summary>
        /// Lists the entries of a directory on the remote host. The path is inserted into the ls
        /// command text as given.
        /// </summary>
        async Task<List<string>> ListFilesAsync(string path, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The same optional exec mode as the volume collectors is used, so the call may return
            // null or empty text instead of output.
            var result = await Connector.ExecuteCommand($"ls {path}", progress, cancellationToken, SshExecOptions.Optional, 30);
            // Only newlines act as separators, since ls prints one name per line when its output
            // is not a terminal. The "." and ".." entries are removed in case the output lists
            // them.
            var lsResults = result?.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(n => (n != "." && n != "..")).ToList();
            // Returns null when the command result is null, and an empty list when the output is
            // empty or holds only newlines.
            return lsResults;
        }
    }
}
