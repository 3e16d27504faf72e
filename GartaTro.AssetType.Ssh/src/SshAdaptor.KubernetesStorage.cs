/*
 * Collects Kubernetes storage inventory by running kubectl through Connector as elevated commands,
 * parsing the JSON output with Json.NET into raw DataModel roots, and mapping each item into a
 * domain record stamped with the cluster address. GetKubernetesClusterIpForHost supplies that
 * address, and callers pass it into every other collector, so it has to be fetched first. Each
 * collector builds a fresh list, skips items whose key is already in the list stored on
 * _info.KubernetesInformation, and then stores the earlier records followed by the new ones. The
 * five persistent-volume variants share one list and replace it, so whichever runs last leaves
 * its records in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.ConnectorWrappers;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Models;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Ssh.Client;
using Newtonsoft.Json;


namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {


        #region Kubernetes Section
        #region Kubernetes CSI Section ( PersistentVolumes )
        /// <summary>
        ///     method that runs the volumes commands for ScaleIO
        /// </summary>
        private async Task RunKubernetesScaleIoVolumePersistentVolumeCommands(string clusterIp,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting PersistentVolumes information for host " + _config.Host + "...");
            // Built locally and assigned only at the end, so the skip check below still sees the
            // list stored before this call, not the items gathered here. Two items in the same
            // output with the same key are therefore both added.
            List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume> items = new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume>();
            // Lists every persistent volume in the cluster as JSON. Persistent volumes are
            // cluster-scoped, so no namespace flag is needed. jq -c compacts the JSON onto one
            // line, which Json.NET parses the same way as indented output.
            string firstCommand =
                await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand(@"kubectl get persistentvolumes  -o json | jq -c"),
                    progress, cancellationToken, true);
            // Blank output skips parsing. The empty list is still stored at the end, which clears
            // whatever an earlier persistent-volume collector left.
            if (!string.IsNullOrWhiteSpace(firstCommand))
            {
                // Malformed text makes JsonConvert throw, so nothing is stored and the exception
                // leaves this method. A literal JSON null gives a null root, which the next check
                // handles.
                DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot pvs =
                    JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(firstCommand);
                // A null root or a missing items array leaves the list empty, and that empty list
                // is still assigned below.
                if (pvs?.Items != null)
                {
                    foreach (DataModel.Kubernetes.PersistentVolumes.Item source in pvs.Items)
                    {
                        // For ScaleIO the skip key is the storage instance from the CSI volume
                        // attributes, compared case-insensitively with the stored names.
                        // string.Equals counts null as equal to null, so an item without that
                        // attribute is skipped whenever any stored volume also has no name.
                        if (_info.KubernetesInformation.PersistentVolumes.Any(pv =>
                            string.Equals(pv.PersistentVolumeName, source.Spec?.Csi?.VolumeAttributes?.StorageInstance,
                                StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + source.Spec?.Csi?.VolumeAttributes?.StorageInstance + " was already scanned ... skipping ");
                        }
                        else
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - Starting to build KubernetesPersistentVolume for " + source.Spec?.Csi?.VolumeAttributes?.StorageInstance + " ...");
                            // The volume is named by its ScaleIO storage instance rather than by
                            // its Kubernetes metadata name. ClaimRefName comes from the pvcName
                            // volume attribute, not from spec.claimRef, so both fields stay null
                            // when the driver leaves those attributes out. The namespace still
                            // comes from claimRef.
                            GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume newPv =
                                new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume()
                                {
                                    PersistentVolumeName = source.Spec?.Csi?.VolumeAttributes?.StorageInstance,
                                    Uid = source.Metadata?.Uid,
                                    CreationTime = source.Metadata?.CreationTimestamp,
                                    Cluster = clusterIp,
                                    Driver = source.Spec?.Csi?.Driver,
                                    ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                    VolumeHandle = source.Spec?.Csi?.VolumeHandle,
                                    StorageClassName = source.Spec?.StorageClassName,
                                    AccessMode = source.Spec?.AccessModes != null
                                        ? string.Join(",", source.Spec?.AccessModes)
                                        : "",
                                    PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                    Pvc = source.Spec?.Csi?.VolumeAttributes?.PvcName,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B)
                                };
                            items.Add(newPv);
                        }

                    }
                }
            }

            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting PersistentVolumes information for host " + _config.Host + "...");
            // Assigned even when nothing was parsed, replacing any list stored earlier. Later
            // persistent-volume collectors use this list as their skip reference.
            _info.KubernetesInformation.PersistentVolumes = items;
        }


        /// <summary>
        ///     RunKubernetesStorageOsVolumePersistentVolumeCommands
        /// </summary>
        private async Task RunKubernetesStorageOsVolumePersistentVolumeCommands(string clusterIp,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting PersistentVolumes information for host " + _config.Host + "...");
            // Gathered locally for the same reason as in the ScaleIO collector: the skip check
            // must see only the list stored before this call.
            List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume> items = new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume>();
            string firstCommand =
                await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand(@"kubectl get persistentvolumes  -o json | jq -c"),
                    progress, cancellationToken, true);
            if (!string.IsNullOrWhiteSpace(firstCommand))
            {
                DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot pvs =
                    JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(firstCommand);
                if (pvs?.Items != null)
                {
                    foreach (DataModel.Kubernetes.PersistentVolumes.Item source in pvs.Items)
                    {
                        // For StorageOS, VolumeHandle values stored by earlier collectors are
                        // compared with this item's volume attribute, case-insensitively. The
                        // record built below keeps that attribute as its name and the CSI handle
                        // as its VolumeHandle, so the compared field and the stored field differ.
                        if (_info.KubernetesInformation.PersistentVolumes.Any(pv =>
                            string.Equals(pv.VolumeHandle, source.Spec?.Csi?.VolumeAttributes?.Volume,
                                StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + source.Spec?.Csi?.VolumeAttributes?.Volume + " was already scanned ... skipping ");
                        }
                        else
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - Starting to build KubernetesPersistentVolume for " + source.Spec?.Csi?.VolumeAttributes?.Volume + " ...");
                            // Named by the StorageOS volume attribute, with the claim taken from
                            // spec.claimRef. AccessMode joins every listed mode with commas, so
                            // ReadWriteOnce and ReadOnlyMany become "ReadWriteOnce,ReadOnlyMany";
                            // a missing list gives an empty string, not null. Capacity text goes
                            // to the size helper with gibibytes as the source unit and bytes as
                            // the target: at 1,073,741,824 bytes per gibibyte, 2 GiB is
                            // 2,147,483,648 bytes.
                            GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume newPv =
                                new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume()
                                {
                                    PersistentVolumeName = source.Spec?.Csi?.VolumeAttributes?.Volume,
                                    Uid = source.Metadata?.Uid,
                                    CreationTime = source.Metadata?.CreationTimestamp,
                                    Cluster = clusterIp,
                                    Driver = source.Spec?.Csi?.Driver,
                                    ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                    VolumeHandle = source.Spec?.Csi?.VolumeHandle,
                                    StorageClassName = source.Spec?.StorageClassName,
                                    AccessMode = source.Spec?.AccessModes != null
                                        ? string.Join(",", source.Spec?.AccessModes)
                                        : "",
                                    PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                    Pvc = source.Spec?.ClaimRef?.Name,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B)
                                };
                            items.Add(newPv);
                        }

                    }
                }
            }

            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting PersistentVolumes information for host " + _config.Host + "...");
            // Replaces the stored list, including the case where an earlier collector's list was
            // the one consulted for skips.
            _info.KubernetesInformation.PersistentVolumes = items;
        }

        /// <summary>
        ///     RunKubernetesAwsEbsPersistentVolumeCommands
        /// </summary>
        private async Task RunKubernetesAwsEbsPersistentVolumeCommands(string clusterIp,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting PersistentVolumes information for host " + _config.Host + "...");
            List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume> items = new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume>();
            string firstCommand =
                await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand(@"kubectl get persistentvolumes  -o json | jq -c"),
                    progress, cancellationToken, true);
            // Blank output stores an empty list, as in the other persistent-volume collectors.
            if (!string.IsNullOrWhiteSpace(firstCommand))
            {
                DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot pvs =
                    JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(firstCommand);
                if (pvs?.Items != null)
                {
                    foreach (DataModel.Kubernetes.PersistentVolumes.Item source in pvs.Items)
                    {
                        // EBS volumes are keyed by their Kubernetes metadata name, matched
                        // case-insensitively against the stored names.
                        if (_info.KubernetesInformation.PersistentVolumes.Any(pv =>
                            string.Equals(pv.PersistentVolumeName, source.Metadata?.Name,
                                StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + source.Metadata?.Name + " was already scanned ... skipping ");
                        }
                        else
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - Starting to build KubernetesPersistentVolume for " + source.Metadata?.Name + " ...");
                            // Unlike the ScaleIO variant, the name and claim reference come from
                            // the standard metadata.name and spec.claimRef fields, so these
                            // records carry the same names that kubectl shows for the volumes.
                            GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume newPv =
                                new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume()
                                {
                                    PersistentVolumeName = source.Metadata?.Name,
                                    Uid = source.Metadata?.Uid,
                                    CreationTime = source.Metadata?.CreationTimestamp,
                                    Cluster = clusterIp,
                                    Driver = source.Spec?.Csi?.Driver,
                                    ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                    VolumeHandle = source.Spec?.Csi?.VolumeHandle,
                                    StorageClassName = source.Spec?.StorageClassName,
                                    AccessMode = source.Spec?.AccessModes != null
                                        ? string.Join(",", source.Spec?.AccessModes)
                                        : "",
                                    PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                    Pvc = source.Spec?.ClaimRef?.Name,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B)
                                };
                            items.Add(newPv);
                        }

                    }
                }
            }

            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting PersistentVolumes information for host " + _config.Host + "...");
            // Overwrites whatever list the previous collector stored.
            _info.KubernetesInformation.PersistentVolumes = items;
        }

        /// <summary>
        ///     run the kubernetes vsphere commands
        /// </summary>
        private async Task RunKubernetesVSpherePersistentVolumeCommands(string clusterIp,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting PersistentVolumes information for host " + _config.Host + "...");
            List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume> items = new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume>();
            string firstCommand =
                await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand(@"kubectl get persistentvolumes  -o json | jq -c"),
                    progress, cancellationToken, true);
            if (!string.IsNullOrWhiteSpace(firstCommand))
            {
                DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot pvs =
                    JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(firstCommand);
                if (pvs?.Items != null)
                {
                    foreach (DataModel.Kubernetes.PersistentVolumes.Item source in pvs.Items)
                    {
                        // For vSphere, VolumeHandle values already stored are compared with this
                        // item's metadata name. The record built below then uses the metadata name
                        // as PersistentVolumeName and the CSI handle as VolumeHandle.
                        if (_info.KubernetesInformation.PersistentVolumes.Any(pv =>
                            string.Equals(pv.VolumeHandle, source.Metadata?.Name,
                                StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + source.Metadata?.Name + " was already scanned ... skipping ");
                        }
                        else
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - Starting to build KubernetesPersistentVolume for " + source.Metadata?.Name + " ...");
                            // The field mapping is the same as in the EBS collector; only the skip
                            // test above differs.
                            GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume newPv =
                                new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume()
                                {
                                    PersistentVolumeName = source.Metadata?.Name,
                                    Uid = source.Metadata?.Uid,
                                    CreationTime = source.Metadata?.CreationTimestamp,
                                    Cluster = clusterIp,
                                    Driver = source.Spec?.Csi?.Driver,
                                    ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                    VolumeHandle = source.Spec?.Csi?.VolumeHandle,
                                    StorageClassName = source.Spec?.StorageClassName,
                                    AccessMode = source.Spec?.AccessModes != null
                                        ? string.Join(",", source.Spec?.AccessModes)
                                        : "",
                                    PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                    Pvc = source.Spec?.ClaimRef?.Name,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B)
                                };
                            items.Add(newPv);
                        }

                    }
                }
            }

            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting PersistentVolumes information for host " + _config.Host + "...");
            // Replaces the stored volume list, as every persistent-volume collector does.
            _info.KubernetesInformation.PersistentVolumes = items;
        }

        /// <summary>
        ///     method to run the csi commands
        /// </summary>
        private async Task RunKubernetesCsiPersistentVolumeCommands(string clusterIp,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting PersistentVolumes information for host " + _config.Host + "...");
            List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume> items = new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume>();
            string firstCommand =
                await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand(@"kubectl get persistentvolumes  -o json | jq -c"),
                    progress, cancellationToken, true);
            if (!string.IsNullOrWhiteSpace(firstCommand))
            {
                DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot pvs =
                    JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(firstCommand);
                if (pvs?.Items != null)
                {
                    foreach (DataModel.Kubernetes.PersistentVolumes.Item source in pvs.Items)
                    {
                        // Generic CSI volumes are keyed by the name of the claim bound to them. A
                        // volume with no claimRef has a null key, and string.Equals counts null as
                        // equal to null, so such a volume is skipped if any stored volume has no
                        // name.
                        if (_info.KubernetesInformation.PersistentVolumes.Any(pv =>
                            string.Equals(pv.PersistentVolumeName, source.Spec?.ClaimRef?.Name,
                                StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + source.Spec?.ClaimRef?.Name + " was already scanned ... skipping ");
                        }
                        else
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - Starting to build KubernetesPersistentVolume for " + source.Spec?.ClaimRef?.Name + " ...");
                            // PersistentVolumeName and ClaimRefName both hold the claim name. In
                            // these records the volume is identified by its claim, and the
                            // volume's own metadata name is not kept.
                            GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume newPv =
                                new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolume()
                                {
                                    PersistentVolumeName = source.Spec?.ClaimRef?.Name,
                                    Uid = source.Metadata?.Uid,
                                    CreationTime = source.Metadata?.CreationTimestamp,
                                    Cluster = clusterIp,
                                    Driver = source.Spec?.Csi?.Driver,
                                    ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                                    VolumeHandle = source.Spec?.Csi?.VolumeHandle,
                                    StorageClassName = source.Spec?.StorageClassName,
                                    AccessMode = source.Spec?.AccessModes != null
                                        ? string.Join(",", source.Spec?.AccessModes)
                                        : "",
                                    PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                                    Pvc = source.Spec?.ClaimRef?.Name,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B)
                                };
                            items.Add(newPv);
                        }

                    }
                }
            }

            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting PersistentVolumes information for host " + _config.Host + "...");
            // Final assignment. After this, the stored list holds only CSI-mapped records.
            _info.KubernetesInformation.PersistentVolumes = items;
        }
        #endregion

        #region Kubernetes CSI Nodes
        /// <summary>
        ///     RunKubernetesNodeVolumeAttachmentCommands
        /// </summary>
        private async Task RunKubernetesNodeVolumeAttachmentCommands(string clusterIp,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting node volume attachment information for host " + _config.Host + "...");
            // Collected locally and stored only when the parsed output has an items array.
            List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesNodeVolumeAttachment> sets = new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesNodeVolumeAttachment>();
            // Volume attachments are cluster-scoped, so this lists every attachment without a
            // namespace flag.
            string firstCommand =
                await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand(@"kubectl get volumeattachments  -o json | jq -c"), 
                    progress, cancellationToken, true);
            if (!string.IsNullOrWhiteSpace(firstCommand))
            {
                DataModel.Kubernetes.NodeVolumeAttachments.KubernetesNodeVolumeAttachmentsRoot attachments =
                    JsonConvert.DeserializeObject<DataModel.Kubernetes.NodeVolumeAttachments.KubernetesNodeVolumeAttachmentsRoot>(
                        firstCommand);
                // Everything that follows, including the assignment and the END log line, sits
                // inside this check.
                if (attachments?.Items != null)
                {
                    foreach (DataModel.Kubernetes.NodeVolumeAttachments.Item sourceNodeVolAttachment in
                        attachments.Items)
                    {
                        // Skipped when its metadata UID is already in the stored attachment list,
                        // compared case-insensitively.
                        if (_info.KubernetesInformation.NodeVolumeAttachments.Any(attachment =>
                            attachment.UID.Equals(sourceNodeVolAttachment.Metadata?.Uid,
                                StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + sourceNodeVolAttachment.Metadata?.Uid + " was already scanned ... skipping ");
                        }
                        else
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - Starting to build KubernetesNodeVolumeAttachment for " + sourceNodeVolAttachment.Metadata?.Name + " ...");
                            // IsAttached defaults to false when the status or its attached flag is
                            // missing, while DeletionGracePeriodSeconds stays null rather than
                            // zero. Source holds the name of the attached persistent volume. The
                            // DEVICEWWN, FCWWPN, LUNADDRESS, PORTAL and TARGET values are copied
                            // from the status attachment metadata and stay null when the driver
                            // omits them.
                            GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesNodeVolumeAttachment newAttachment =
                                new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesNodeVolumeAttachment()
                                {
                                    VolumeAttachmentName = sourceNodeVolAttachment.Metadata?.Name,
                                    UID = sourceNodeVolAttachment.Metadata?.Uid,
                                    NodeName = sourceNodeVolAttachment.Spec?.NodeName,
                                    Cluster = clusterIp,
                                    IsAttached = sourceNodeVolAttachment.Status?.Attached ?? false,
                                    Attacher = sourceNodeVolAttachment.Spec?.Attacher,
                                    Source = sourceNodeVolAttachment.Spec?.Source?.PersistentVolumeName,
                                    CreationTimeStamp = sourceNodeVolAttachment.Metadata?.CreationTimestamp,
                                    DeletionTimeStamp = sourceNodeVolAttachment.Metadata?.DeletionTimestamp,
                                    DeletionGracePeriodSeconds = sourceNodeVolAttachment.Metadata?.DeletionGracePeriodSeconds,
                                    DeviceWwn = sourceNodeVolAttachment.Status?.AttachmentMetadata?.DEVICEWWN,
                                    Fcwwpn0 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.FCWWPN0,
                                    Fcwwpn1 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.FCWWPN1,
                                    LunAddress = sourceNodeVolAttachment.Status?.AttachmentMetadata?.LUNADDRESS,
                                    Portal0 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.PORTAL0,
                                    Portal1 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.PORTAL1,
                                    Target0 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.TARGET0,
                                    Target1 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.TARGET1
                                };
                            sets.Add(newAttachment);
                        }
                    }

                    Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting node volume attachment information for host " + _config.Host + "...");
                    // Unlike the other collectors, this assignment sits inside the items check.
                    // Blank or itemless output therefore leaves the previously stored attachments
                    // unchanged, and the END line is not logged. The stored attachments stay ahead
                    // of the new ones.
                    sets.InsertRange(0, _info.KubernetesInformation.NodeVolumeAttachments);
                    _info.KubernetesInformation.NodeVolumeAttachments = sets;
                }
            }
        }
        #endregion
        

        /// <summary>
        ///     method to fetch the Kubernetes cluster ip for the host
        /// </summary>
        private async Task<string> GetKubernetesClusterIpForHost(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START fetching the ClusterIP for host " + _config.Host + "...");
            // Returned unchanged on every path that finds no address, so callers get an empty
            // string, never null.
            string clusterIp = string.Empty;
            // kubectl cluster-info prints lines of the form "... is running at <url>", usually
            // coloured with ANSI escape codes.
            string firstCommand =
                await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand(@"kubectl cluster-info"),
                    progress, cancellationToken, true);
            if (!string.IsNullOrWhiteSpace(firstCommand))
            {
                // A case-sensitive check over the whole output. Without this phrase, for example
                // when kubectl prints only an error, no address is reported.
                if (!firstCommand.Contains("running at"))
                {
                    return clusterIp;
                }

                Regex stringParser = new Regex(@"\b(?:https?://.)\S+\b", RegexOptions.None, TimeSpan.FromSeconds(5));
                 // Only the first line is read, so an address that appears only on a later line is
                 // ignored, even though the phrase check above scanned every line.
                 using (StringReader reader = new StringReader(firstCommand))
                {
                    // The output is non-blank at this point, so the first line is never null.
                    string line = await reader.ReadLineAsync();
                    Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - In GetKubernetesClusterIpForHost() ... output for host " + _config.Host + " is " + line + " ... removing ANSI characters now.");
                    // Removes escape sequences such as ESC[0;32m. Without this, a colour reset
                    // that directly follows the URL contains no spaces, so \S+ would pull it into
                    // the match.
                    string cleanString = Regex.Replace(line, @"\x1b\[[0-9;]*m", string.Empty, RegexOptions.None, TimeSpan.FromSeconds(5));
                    Match match = stringParser.Match(cleanString);
                    // A failed Match has an empty Value, so clusterIp stays empty.
                    if (!string.IsNullOrWhiteSpace(match.Value))
                    {
                        Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - In GetKubernetesClusterIpForHost() ... successfully found the ClusterIP for host " + _config.Host +": " + match.Value);
                        clusterIp = match.Value;
                    }
                }
            }

            // Every collector stores this string unchanged as its records' Cluster value.
            return clusterIp;
        }

        /// <summary>
        ///     RunKubernetesPersistentVolumeClaimsAsync
        /// </summary>
        private async Task RunKubernetesPersistentVolumeClaimsAsync(string clusterIp,
            List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPodAndContainers> pods, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting PersistentVolumeClaims information for host " + _config.Host + "...");

            // Gathered locally and assigned at the end, so the skip check below compares only
            // against claims stored before this call.
            List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolumeClaims> items =
                new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolumeClaims>();
            // Claims are namespaced, so --all-namespaces is needed to list every claim in the
            // cluster.
            string firstCommand =
                await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand(
                        @"kubectl get PersistentVolumeclaims --all-namespaces -o json |jq -c"),
                    progress, cancellationToken, true);
            if (!string.IsNullOrWhiteSpace(firstCommand))
            {
                // Malformed JSON throws here. A JSON null gives a null root, which leaves the list
                // empty.
                DataModel.Kubernetes.PersistentVolumeClaims.KubernetesPersistentVolumeClaimsRoot claimsRoot =
                    JsonConvert.DeserializeObject<DataModel.Kubernetes.PersistentVolumeClaims.KubernetesPersistentVolumeClaimsRoot>(
                        firstCommand);
                if (claimsRoot != null)
                {
                    foreach (DataModel.Kubernetes.PersistentVolumeClaims.Item source in claimsRoot.Items)
                    {
                        // Skipped when its metadata UID is already in the stored claim list,
                        // compared case-insensitively.
                        if (_info.KubernetesInformation.PersistentVolumeClaims.Any(claims =>
                            claims.Uid.Equals(source.Metadata?.Uid,
                                StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + source.Metadata?.Uid + " was already scanned ... skipping ");
                        }
                        else
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - starting to build PersistentVolumeClaims: " + source.Metadata?.Name + " ..." );
                            // Capacity comes from status, the size actually provisioned, rather
                            // than from the size requested in spec. It goes through the same
                            // gibibyte-to-byte conversion as the volume collectors. VolumeName
                            // links the claim to the persistent volume bound to it.
                            GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolumeClaims newClaim =
                                new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPersistentVolumeClaims()
                                {
                                    PersistentVolumeClaimName = source.Metadata?.Name,
                                    Cluster = clusterIp,
                                    Uid = source.Metadata?.Uid,
                                    NameSpace = source.Metadata?.Namespace,
                                    Phase = source.Status?.Phase,
                                    CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source.Status?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B),
                                    VolumeMode = source.Spec?.VolumeMode,
                                    VolumeName = source.Spec?.VolumeName,
                                    StorageClassName = source.Spec?.StorageClassName,
                                };

                            // Only the first access mode is kept, unlike the comma-joined list on
                            // persistent volumes. An empty list gives null.
                            if (source.Spec?.AccessModes != null)
                            {
                                string firstAccessMode = source.Spec.AccessModes.FirstOrDefault();
                                newClaim.AccessMode = firstAccessMode;
                            }

                            // When pods is null, NodeName and PodName stay unset.
                            if (pods != null)
                            {
                                // The pod search runs only when at least one pod has a volume
                                // list.
                                if (pods.Any(pod => pod.Volumes != null))
                                {
                                    // Takes the first pod with a volume that references a claim of
                                    // this name, compared case-insensitively. A missing claim
                                    // reference counts as an empty name. The match uses the claim
                                    // name alone, not its namespace, and a claim mounted by
                                    // several pods records only the first one.
                                    GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesPodAndContainers workingItem = pods
                                        .FirstOrDefault(
                                            pod => pod.Volumes != null && pod.Volumes.Any(volume => (volume.PersistentVolumeClaim?.ClaimName ?? string.Empty)
                                                .Equals(newClaim.PersistentVolumeClaimName,
                                                    StringComparison.OrdinalIgnoreCase)));
                                    // With no referencing pod the claim is kept, but without a
                                    // node or pod.
                                    if (workingItem != null)
                                    {
                                        newClaim.NodeName = workingItem.NodeName;
                                        newClaim.PodName = workingItem.PodName;
                                    }
                                }
                            }
                            items.Add(newClaim);
                        }

                    }
                }
            }
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting PersistentVolumeClaims information for host " + _config.Host + "...");
            // Replaces the stored claim list with its earlier claims followed by this run's.
            items.InsertRange(0, _info.KubernetesInformation.PersistentVolumeClaims);
            _info.KubernetesInformation.PersistentVolumeClaims = items;
        }

        /// <summary>
        ///     method to run the storage classes
        /// </summary>
        private async Task RunKubernetesStorageClassesCommands(string clusterIp, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting StorageClasses information for host " + _config.Host + "...");

            // Gathered locally and then stored, following the same pattern as the other
            // collectors.
            List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesStorageClass> items =
                new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesStorageClass>();
            // Storage classes are cluster-scoped. This command skips jq, and Json.NET parses the
            // indented JSON the same way.
            string firstCommand =
                await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand(
                        @"kubectl get storageclasses -o json"),
                    progress, cancellationToken, true);
            if (!string.IsNullOrWhiteSpace(firstCommand))
            {
                DataModel.Kubernetes.StorageClasses.KubernetesStorageClassesRoot classes =
                    JsonConvert
                        .DeserializeObject<DataModel.Kubernetes.StorageClasses.KubernetesStorageClassesRoot>(
                            firstCommand);
                if (classes != null)
                {
                    foreach (DataModel.Kubernetes.StorageClasses.Item source in classes.Items)
                    {
                        // Skipped when its metadata UID is already among the stored classes,
                        // compared case-insensitively.
                        if (_info.KubernetesInformation.StorageClasses.Any(storageClass =>
                            storageClass.Uid.Equals(source.Metadata?.Uid,
                                StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + source.Metadata?.Uid + " was already scanned ... skipping ");
                        }
                        else
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - starting to build StorageClass: " + source.Metadata?.Name + " ..." );
                            // FilesystemType and ArrayId come from the class's Parameters model
                            // and are null when the provisioner does not set those parameters.
                            // AllowVolumeExpansion, Provisioner, ReclaimPolicy and
                            // VolumeBindingMode are copied straight from the top-level fields.
                            GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesStorageClass newClass =
                                new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesStorageClass()
                                {
                                    StorageClassName = source.Metadata?.Name,
                                    Uid = source.Metadata?.Uid,
                                    Cluster = clusterIp,
                                    FilesystemType = source.Parameters?.FsType,
                                    ArrayId = source.Parameters?.ArrayID,
                                    AllowVolumeExpansion = source.AllowVolumeExpansion,
                                    Provisioner = source.Provisioner,
                                    ReclaimPolicy = source.ReclaimPolicy,
                                    VolumeBindingMode = source.VolumeBindingMode,
                                    CreationTimestamp = source.Metadata?.CreationTimestamp
                                };
                            items.Add(newClass);
                        }

                    }
                }
            }
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting StorageClasses information for host " + _config.Host + "...");
            // Replaces the stored storage classes with the earlier ones followed by this run's.
            items.InsertRange(0, _info.KubernetesInformation.StorageClasses);
            _info.KubernetesInformation.StorageClasses = items;
        }

        /// <summary>
        ///     method to run the kubernetes volume snapshot commands
        /// </summary>
        private async Task RunKubernetesVolumeSnapshotsContentCommands(string clusterIp,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting VolumeSnapshotContents information for host " + _config.Host + "...");

            // Gathered locally so that the skip check sees only contents stored before this call.
            List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesVolumeSnapshotContent> items =
                new List<GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesVolumeSnapshotContent>();
            // Lists volume snapshot contents, the cluster-level records that back volume
            // snapshots.
            string firstCommand =
                await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand(
                        @"kubectl get VolumeSnapshotContents -o json --all-namespaces"),
                    progress, cancellationToken, true);
            if (!string.IsNullOrWhiteSpace(firstCommand))
            {
                // Malformed JSON throws here, and a JSON null root leaves the list empty.
                DataModel.Kubernetes.VolumeSnapshotsContent.KubernetesVolumeSnapshotsContentRoot snapshot =
                    JsonConvert.DeserializeObject<DataModel.Kubernetes.VolumeSnapshotsContent.KubernetesVolumeSnapshotsContentRoot>(firstCommand);
                if (snapshot != null)
                {
                    foreach (DataModel.Kubernetes.VolumeSnapshotsContent.Item source in snapshot.Items)
                    {
                        // Skipped when its metadata UID is already in the stored content list,
                        // compared case-insensitively.
                        if (_info.KubernetesInformation.VolumeSnapshotContents.Any(snapshotContent =>
                                snapshotContent.Uid.Equals(source.Metadata?.Uid,
                                StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + source.Metadata?.Uid + " was already scanned ... skipping ");
                        }
                        else
                        {
                            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - starting to build VolumeSnapshotContent: " + source.Metadata?.Name + " ..." );
                            // VolumeSnapshotContentSource keeps only the source volume handle, so
                            // it is null when the source is given another way. A missing
                            // ReadyToUse becomes false, and a missing grace period or restore size
                            // becomes 0, so a zero RestoreSizeBytes can mean the size was not
                            // reported. RefVolumeSnapshotName and its namespace link back to the
                            // snapshot.
                            GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesVolumeSnapshotContent newContent =
                                new GartaTro.AssetType.Kubernetes.DataModel.DomainModels.KubernetesVolumeSnapshotContent()
                                {
                                    VolumeSnapshotContentName = source.Metadata?.Name,
                                    Uid = source.Metadata?.Uid,
                                    Cluster = clusterIp,
                                    RefVolumeSnapshotName = source.Spec?.VolumeSnapshotRef?.Name,
                                    RefVolumeSnapshotNameSpace = source.Spec?.VolumeSnapshotRef?.Namespace,
                                    VolumeSnapshotClassName = source.Spec?.VolumeSnapshotClassName,
                                    Driver = source.Spec?.Driver,
                                    VolumeSnapshotContentSource = source.Spec?.Source?.VolumeHandle,
                                    ReadyToUse = source.Status?.ReadyToUse ?? false,
                                    DeletionPolicy = source.Spec?.DeletionPolicy,
                                    DeletionGracePeriodSeconds = source.Metadata?.DeletionGracePeriodSeconds ?? 0,
                                    SnapshotHandle = source.Status?.SnapshotHandle,
                                    CreationTime = source.Metadata?.CreationTimestamp,
                                    RestoreSizeBytes = source.Status?.RestoreSize ?? 0
                                };
                            items.Add(newContent);
                        }

                    }
                }
            }
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting VolumeSnapshotContents information for host " + _config.Host + "...");
            // Replaces the stored snapshot contents with the earlier ones followed by this run's.
            items.InsertRange(0, _info.KubernetesInformation.VolumeSnapshotContents);
            _info.KubernetesInformation.VolumeSnapshotContents = items;
        }
        #endregion
    }
}
