/*
 * Builds inventory records for Kubernetes persistent volumes of three volume sources (GlusterFs,
 * Flocker and FlexVolume) by running kubectl on the connected host and deserializing its JSON list
 * of volumes. Each of the three methods runs the same command on its own and keeps only the items
 * of its own source. Each skips any item whose Uid already appears in the matching list on
 * _info.KubernetesInformation, then writes that list back with the new records appended. Those
 * stored lists are the state the methods share with the rest of the adaptor, and each method reads
 * its list before building anything. The methods do not call one another, so they can run in any
 * order, and rerunning one adds no volume it has already stored.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using Newtonsoft.Json;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.GPU.nVidia;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Services;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Helpers;
using GartaTro.Collector.Common.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Telemetry.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Common.Helpers;
using GartaTro.Collector.Common.Enum;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods.NameSpaces;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.VirtualizationMachine;

namespace GartaTro.AssetType.Ssh
{
    /// <summary>
    /// Basic asset adaptor.
    /// </summary>
    [AdaptorConfig("SSH", "GartaTro.AssetType.Ssh",
                   "GartaTro Collector asset type collector implementation for Ssh",
                   AdaptorFlag.None, null, @"{'ConfigClass':'GartaTro.AssetType.Ssh.Configuration.SshConfig, GartaTro.AssetType.Ssh, Version=1.0.0.0', 
                       'GatherTypes':[{'GatherType':'config', 'OptionsClass': null},
                                      {'GatherType':'command', 'OptionsClass': 'GartaTro.AssetType.Ssh.Models.SshCommandWrapper, GartaTro.AssetType.Ssh, Version=1.0.0.0'}],
                       'QueryTypes':[{'QueryType':'command', 
                                      'OptionsClass': 'GartaTro.AssetType.Ssh.Models.SshCommandWrapper, GartaTro.AssetType.Ssh, Version=1.0.0.0',
                                      'ResultClass': 'System.String'},
                                      {'QueryType':'inventory', 
                                       'OptionsClass': null,
                                      'ResultClass': 'GartaTro.AssetType.Ssh.DataModel.SshInformation, GartaTro.AssetType.Ssh.DataModel, Version=1.0.0.0'},
                                      {'QueryType':'performance', 
                                       'OptionsClass': 'GartaTro.AssetType.Ssh.DataModel.GPU.SshPerformanceOptions, GartaTro.AssetType.Ssh.DataModel, Version=1.0.0.0',
                                      'ResultClass': 'GartaTro.AssetType.Ssh.DataModel.GPU.GPUPerformanceHistory, GartaTro.AssetType.Ssh.DataModel, Version=1.0.0.0'}]}")]
    public partial class SshAdaptor : AssetAdaptorBase
    {
        // Records each GlusterFs-backed persistent volume not yet stored, tagging it with
        // clusterIp as its cluster. Only the command call sits outside the try, so parsing and
        // building failures are logged and leave the stored list as it was, because the assignment
        // back is the last step inside the try.
        private async Task RetrieveKubernetesGlusterFsVolumeInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - START Collecting GlusterFs PV data for host {_config.Host}...");

            // Holds only the records built in this pass; at the end the earlier records are placed
            // in front of them and the whole list becomes the stored one.
            List<KubernetesGlusterFsVolumePersistentVolume> persistentVolumes = new List<KubernetesGlusterFsVolumePersistentVolume>();

            // The cluster's full volume list is fetched as JSON and compacted by jq; the
            // cancellation token is passed only to this call, so once output has returned the
            // parsing below runs to completion.
            var output = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken).ConfigureAwait(false);
            // Empty or whitespace-only output leaves the stored list untouched and ends the method
            // without the END log message.
            if (!string.IsNullOrWhiteSpace(output))
            {
                try
                {
                    // Json.NET returns null for input such as the literal null, which the next
                    // check turns into a no-op; malformed JSON throws instead and is handled by
                    // the catch below.
                    var pvs = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(output);
                    if (pvs != null)
                    {
                        // Only items whose spec carries a glusterfs section pass; volumes of other
                        // sources in the same output are left to their own methods.
                        foreach (var item in pvs.Items.Where(x => x.Spec?.GlusterFs != null))
                        {
                            // Uids are compared ignoring case, so a stored "ABC-1" matches an
                            // incoming "abc-1" and that item is skipped; this keeps repeated runs
                            // from adding the same volume twice.
                            if (_info.KubernetesInformation.GlusterFsVolumePersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - Starting to build KubernetesGlusterFsVolumePersistentVolume for {item.Metadata?.Name} ...");

                            // Fields common to every source are copied here; null-conditional
                            // access leaves a field null when its section is missing, and only the
                            // first access mode is kept, so ["ReadWriteOnce","ReadOnlyMany"] gives
                            // ReadWriteOnce. The capacity text is converted by
                            // KubernetesHelpers.GetSizeValueFromString for CapacityBytes.
                            var pv = new KubernetesGlusterFsVolumePersistentVolume
                            {
                                PersistentVolumeName = item.Metadata?.Name,
                                CreationTime = item.Metadata.CreationTimestamp, // already a datetime
                                Uid = item.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = item.Spec?.VolumeMode,
                                Phase = item.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item?.Spec?.Capacity?.Storage),
                                StorageClassName = item.Spec?.StorageClassName,
                                ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = item.Spec?.ClaimRef?.Name,
                                PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                PvcUid = item.Spec?.ClaimRef?.Uid
                            };

                            // Every item reaching this point passed the same test in the filter,
                            // so each record built here receives the GlusterFs fields and one
                            // telemetry event.
                            if (item.Spec?.GlusterFs != null)
                            {
                                // One event is sent per newly recorded volume; skipped items send
                                // none, so the event count follows volumes added rather than
                                // volumes seen.
                                Session.Telemetry.AddEvent("GenericCollectionStats",
                                    "K8PersistentVolumeType", new Dictionary<string, string> { { "Type", "glusterFs" } });

                                // VolumeSource carries a fixed label per method, which is what
                                // tells the sources apart in the stored records.
                                pv.VolumeSource = "GlusterFs";
                                pv.Path = item.Spec?.GlusterFs.Path;
                                pv.ReadOnly = item.Spec?.GlusterFs.ReadOnly;
                            }

                            persistentVolumes.Add(pv);

                        }

                        // Reached only when the output parsed to a non-null root; the empty-output
                        // and exception paths end without this message.
                        Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - END Collecting GlusterFs PV information for host {_config.Host}...");

                        // The stored list is replaced by its earlier records followed by those
                        // built in this pass.
                        persistentVolumes.InsertRange(0, _info.KubernetesInformation.GlusterFsVolumePersistentVolumes);
                        // With stored records A and B and a new record C from this pass, the list
                        // assigned is A, B, C; the property then refers to this new list object
                        // rather than the one it held before.
                        _info.KubernetesInformation.GlusterFsVolumePersistentVolumes = persistentVolumes;
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged with the host and not rethrown, so the method
                    // returns normally to its caller even when the output could not be parsed.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: GlusterFs for host {_config.Host}...Exception: {e}");
                }
            }
        }


        // Follows the same flow as the GlusterFs method for Flocker volumes, which are selected by
        // the presence of flocker metadata and not by the flocker section alone.
        private async Task RetrieveKubernetesFlockerVolumeInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - START Collecting Flocker PV data for host {_config.Host}...");

            List<KubernetesFlockerPersistentVolume> persistentVolumes = new List<KubernetesFlockerPersistentVolume>();

            // Each of the three methods fetches its own copy of the volume list, so a volume
            // created between calls can appear in one stored list before another method has
            // looked.
            var output = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken).ConfigureAwait(false);
            if (!string.IsNullOrWhiteSpace(output))
            {
                try
                {
                    var pvs = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(output);
                    if (pvs != null)
                    {
                        // An item with a flocker section but no metadata inside it is not recorded
                        // by this method.
                        foreach (var item in pvs.Items.Where(x => x.Spec?.Flocker?.Metadata != null))
                        {
                            // Same case-insensitive Uid check as for GlusterFs, run against the
                            // stored Flocker list only.
                            if (_info.KubernetesInformation.FlockerPersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - Starting to build KubernetesFlockerPersistentVolume for {item.Metadata?.Name} ...");

                            // The common fields are filled exactly as in the GlusterFs method,
                            // including the first access mode only and the converted capacity.
                            var pv = new KubernetesFlockerPersistentVolume
                            {
                                PersistentVolumeName = item.Metadata?.Name,
                                CreationTime = item.Metadata.CreationTimestamp, // already a datetime
                                Uid = item.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = item.Spec?.VolumeMode,
                                Phase = item.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item?.Spec?.Capacity?.Storage),
                                StorageClassName = item.Spec?.StorageClassName,
                                ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = item.Spec?.ClaimRef?.Name,
                                PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                PvcUid = item.Spec?.ClaimRef?.Uid
                            };

                            // The filter already required flocker metadata, so every record built
                            // here is labelled Flocker and sends one telemetry event.
                            if (item.Spec?.Flocker?.Metadata != null)
                            {
                                Session.Telemetry.AddEvent("GenericCollectionStats", 
                                    "K8PersistentVolumeType", new Dictionary<string, string> { { "Type", "flocker" } });

                                pv.VolumeSource = "Flocker";
                                // DatasetName and DatasetUuid come from the metadata the filter
                                // required, which is why Metadata is read here without a
                                // null-conditional.
                                pv.DatasetName = item.Spec?.Flocker.Metadata.DatasetName;
                                pv.DatasetUuid = item.Spec?.Flocker.Metadata.DatasetUuid;
                            }

                            persistentVolumes.Add(pv);

                        }

                        Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - END Collecting Flocker PV information for host {_config.Host}...");

                        // The stored Flocker list is replaced by its earlier records followed by
                        // this pass's.
                        persistentVolumes.InsertRange(0, _info.KubernetesInformation.FlockerPersistentVolumes);
                        // For example, two stored records and three new ones leave five in the
                        // list, the stored ones first.
                        _info.KubernetesInformation.FlockerPersistentVolumes = persistentVolumes;
                    }
                }
                catch (Exception e)
                {
                    // As in the other methods, the failure is logged and the stored Flocker list
                    // keeps its earlier contents.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Flocker for host {_config.Host}...Exception: {e}");
                }
            }
        }

        // Follows the same flow as the other two methods for FlexVolume-backed volumes, adding the
        // driver, filesystem type, secret name and read-only flag to each record.
        private async Task RetrieveKubernetesFlexVolumeInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - START Collecting FlexVolume PV data for host {_config.Host}...");

            List<KubernetesFlexVolumePersistentVolume> persistentVolumes = new List<KubernetesFlexVolumePersistentVolume>();

            // Same command and same full output as the other methods; only the filter below
            // differs.
            var output = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c", progress, cancellationToken).ConfigureAwait(false);
            if (!string.IsNullOrWhiteSpace(output))
            {
                try
                {
                    var pvs = JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(output);
                    if (pvs != null)
                    {
                        // Only items whose spec has a flexVolume section are recorded here.
                        foreach (var item in pvs.Items.Where(x => x.Spec?.FlexVolume != null))
                        {
                            // Skips any volume whose Uid, ignoring case, is already in the stored
                            // FlexVolume list.
                            if (_info.KubernetesInformation.FlexVolumePersistentVolumes.Any(x => x.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - Starting to build KubernetesFlexVolumePersistentVolume for {item.Metadata?.Name} ...");

                            // The common fields are copied the same way as in the other two
                            // methods.
                            var pv = new KubernetesFlexVolumePersistentVolume
                            {
                                PersistentVolumeName = item.Metadata?.Name,
                                CreationTime = item.Metadata.CreationTimestamp, // already a datetime
                                Uid = item.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = item.Spec?.VolumeMode,
                                Phase = item.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item?.Spec?.Capacity?.Storage),  
                                StorageClassName = item.Spec?.StorageClassName,
                                ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = item.Spec?.ClaimRef?.Name,
                                PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                PvcUid = item.Spec?.ClaimRef?.Uid
                            };

                            // Every item here passed the FlexVolume filter, so each record gets
                            // the FlexVolume label, its fields and one telemetry event.
                            if (item.Spec?.FlexVolume != null)
                            {
                                Session.Telemetry.AddEvent("GenericCollectionStats",
                                    "K8PersistentVolumeType", new Dictionary<string, string> { { "Type", "flexVolume" } });

                                pv.VolumeSource = "FlexVolume";
                                // Driver and Fstype are copied as the spec gives them, so a spec
                                // without fsType leaves Fstype null.
                                pv.Driver = item.Spec?.FlexVolume.Driver;
                                pv.Fstype = item.Spec?.FlexVolume.Fstype;
                                // The secret name is read through SecretRef, which is optional
                                // and may be absent for a FlexVolume recorded here.
                                pv.SecretRefName = item.Spec?.FlexVolume.SecretRef?.Name;
                                pv.ReadOnly = item.Spec?.FlexVolume.ReadOnly;
                            }

                            persistentVolumes.Add(pv);

                        }
                        Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - END Collecting FlexVolume PV information for host {_config.Host}...");

                        // The stored FlexVolume list is replaced by its earlier records followed
                        // by this pass's.
                        persistentVolumes.InsertRange(0, _info.KubernetesInformation.FlexVolumePersistentVolumes);
                        // The stored FlexVolume list now holds its earlier records followed by the
                        // new ones, as a new list object.
                        _info.KubernetesInformation.FlexVolumePersistentVolumes = persistentVolumes;
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged with the host and not rethrown, and the stored
                    // FlexVolume list keeps its earlier contents.
                    Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: FlexVolume for host {_config.Host}...Exception: {e}");
                }
            }
        }
    }
}
