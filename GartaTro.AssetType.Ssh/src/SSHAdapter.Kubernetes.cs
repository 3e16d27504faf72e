/*
 * Collects Kubernetes storage details from a host over SSH by running kubectl, usually piped
 * through jq, and deserializing the JSON output with Newtonsoft into the data model. Each
 * per-volume-type method passes a volume key and a StorageProtocol to
 * RunKubernetesPersistentVolumeCommon, which does the collection for that key. IsKubectlInstalled
 * probes whether kubectl answers. GetKubernetesClusterIpForHost pulls a cluster URL from the first
 * line of cluster-info. The volume attachment and claim collectors stamp a caller-supplied cluster
 * string on each record, skip UIDs already held in this._info.KubernetesInformation, and append
 * new records after the stored ones.
 */
using GartaTro.AssetType.Ssh.DataModel.CAPI;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Containers;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Utility;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor
    {
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/
        /// </summary>
        private async Task RunKubernetesFlockerPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Delegates to the shared routine with the key "flocker" and StorageProtocol.iSCSI;
            // the shared routine does all of the command, parsing and storing work.
            await this.RunKubernetesPersistentVolumeCommon("flocker", clusterIp, progress, cancellationToken, StorageProtocol.iSCSI);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/
        /// https://kubernetes.io/docs/concepts/storage/volumes/#flexvolume
        /// </summary>
        private async Task RunKubernetesFlexVolumePersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // FlexVolume has no fixed protocol here, so StorageProtocol.Unknown is passed with the
            // "flexVolume" key.
            await this.RunKubernetesPersistentVolumeCommon("flexVolume", clusterIp, progress, cancellationToken, StorageProtocol.Unknown);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/
        /// </summary>
        private async Task RunKubernetesFibreChannelPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The "fc" key is the only one here, besides portworxVolume, that is tagged with
            // StorageProtocol.FC.
            await this.RunKubernetesPersistentVolumeCommon("fc", clusterIp, progress, cancellationToken, StorageProtocol.FC);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#openstack-cinder
        /// </summary>
        private async Task RunKubernetesCinderPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Cinder is recorded under StorageProtocol.NFS. The protocol is whatever this argument
            // says, not something read from the cluster.
            await this.RunKubernetesPersistentVolumeCommon("cinder", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#cephfs
        /// </summary>
        private async Task RunKubernetesCephFsPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Same delegation pattern, with the key "cephfs" and StorageProtocol.NFS.
            await this.RunKubernetesPersistentVolumeCommon("cephfs", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#gcepersistentdisk
        /// </summary>
        private async Task RunKubernetesGceDiskPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The key passes through as the case-sensitive text "gcePersistentDisk", with
            // StorageProtocol.NFS.
            await this.RunKubernetesPersistentVolumeCommon("gcePersistentDisk", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/
        /// </summary>
        private async Task RunKubernetesLocalPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Local volumes get StorageProtocol.Unknown, as flexVolume and photonPersistentDisk
            // do.
            await this.RunKubernetesPersistentVolumeCommon("local", clusterIp, progress, cancellationToken, StorageProtocol.Unknown);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#nfs
        /// </summary>
        private async Task RunKubernetesNfsPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Passes "nfs" and StorageProtocol.NFS to the shared routine.
            await this.RunKubernetesPersistentVolumeCommon("nfs", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#photonpersistentdisk
        /// </summary>
        private async Task RunKubernetesPhotonPdPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Photon persistent disks are tagged StorageProtocol.Unknown.
            await this.RunKubernetesPersistentVolumeCommon("photonPersistentDisk", clusterIp, progress, cancellationToken, StorageProtocol.Unknown);
        }

        /// <summary>
        /// Returns true when kubectl answers with either a warning or a client version that has a
        /// non-blank Major. It returns false on empty output, on a jq result of null, or on a
        /// parsed version with no Major.
        /// </summary>
        private async Task<bool> IsKubectlInstalled(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // jq narrows the output to the clientVersion object, so server reachability does not
            // affect this probe. SshExecOptions.Optional and 30 are the same arguments used for
            // every command in this file.
            var kubectlVersionResponse = await this.Connector.ExecuteCommand($"kubectl version -o json | jq .clientVersion", progress, cancellationToken, SshExecOptions.Optional, 30);
            // Whitespace-only or empty output, as when kubectl or jq is absent, means not
            // installed.
            if (String.IsNullOrWhiteSpace(kubectlVersionResponse))
            {
                return false;
            }
            else if (kubectlVersionResponse.ToLower().Contains("warning"))
            {
                return true;
            }
            else
            {
                // When clientVersion is missing, jq prints the literal null, and DeserializeObject
                // returns null for it. Malformed JSON makes JsonConvert throw, and that exception
                // leaves this method.
                var kubectlVersion = JsonConvert.DeserializeObject<GartaTro.AssetType.Ssh.DataModel.Kubernetes.KubectlVersion>(kubectlVersionResponse);

                // Both the null object and a blank Major fall through to the final false.
                if (kubectlVersion != null && !String.IsNullOrWhiteSpace(kubectlVersion.Major))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#azuredisk
        /// </summary>
        private async Task RunKubernetesAzureDiskPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Azure Disk is tagged StorageProtocol.iSCSI, while Azure File below gets NFS.
            await this.RunKubernetesPersistentVolumeCommon("azureDisk", clusterIp, progress, cancellationToken, StorageProtocol.iSCSI);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#azurefile
        /// </summary>
        private async Task RunKubernetesAzureFilePersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            await this.RunKubernetesPersistentVolumeCommon("azureFile", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#portworx-volume
        /// </summary>
        private async Task RunKubernetesPortworxVolumePersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Portworx volumes are recorded under StorageProtocol.FC.
            await this.RunKubernetesPersistentVolumeCommon("portworxVolume", clusterIp, progress, cancellationToken, StorageProtocol.FC);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#quobyte
        /// </summary>
        private async Task RunKubernetesQuobyteVolumePersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            await this.RunKubernetesPersistentVolumeCommon("quobyte", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#rbd
        /// </summary>
        private async Task RunKubernetesRbdVolumePersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Passes the "rbd" key and StorageProtocol.NFS to the shared routine.
            await this.RunKubernetesPersistentVolumeCommon("rbd", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#scaleio
        /// </summary>
        private async Task RunKubernetesScaleIOVolumePersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            await this.RunKubernetesPersistentVolumeCommon("scaleIO", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#storageos
        /// </summary>
        private async Task RunKubernetesStorageOsVolumePersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            await this.RunKubernetesPersistentVolumeCommon("storageos", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }
        /// <summary>
        /// https://kubernetes.io/docs/tasks/administer-cluster/encrypt-data/#aws-elasticblockstore
        /// https://kubernetes.io/docs/concepts/storage/volumes/#awsebs
        /// </summary>
        private async Task RunKubernetesAwsEbsPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The key is the full field name "awsElasticBlockStore" rather than a short form.
            await this.RunKubernetesPersistentVolumeCommon("awsElasticBlockStore", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }

        private async Task RunKubernetesVSpherePersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Passes the "vsphereVolume" key and StorageProtocol.NFS, like most wrappers here.
            await this.RunKubernetesPersistentVolumeCommon("vsphereVolume", clusterIp, progress, cancellationToken, StorageProtocol.NFS);
        }
        /// <summary>
        /// https://kubernetes.io/docs/concepts/storage/volumes/#csi
        /// </summary>
        private async Task RunKubernetesCsiPersistentVolumeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            //csi are custom container storage interface which we can't pull out from the volume parameter
            await this.RunKubernetesPersistentVolumeCommon("csi", clusterIp, progress, cancellationToken, StorageProtocol.NFS, null, null, hasCsiTypeParams: true, hasCsiInfoInPv: true);
        }
        /// <summary>
        /// kubectl get VolumeAttachment -o json | jq -c
        /// Get volume node attachments
        /// </summary>
        private async Task RunKubernetesNodeVolumneAttachmentCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - START Collecting node volume attachment information for host {this._config.Host}...");
            // Holds only the attachments first seen in this run; the stored ones are put in front
            // of it at the end.
            List<KubernetesNodeVolumeAttachment> sets = new List<KubernetesNodeVolumeAttachment>();
            // jq -c compacts the JSON to one line before it comes back over SSH.
            var volumeAttachmentResponse = await this.Connector.ExecuteCommand($"kubectl get volumeattachments  -o json | jq -c", progress, cancellationToken, SshExecOptions.Optional, 30);
            // Empty output returns early, so the stored attachment list is neither touched nor
            // reassigned.
            if (String.IsNullOrWhiteSpace(volumeAttachmentResponse))
            {
                return;
            }
            // Malformed JSON throws out of this method before any attachment is added.
            var volumeAttachmentItems = JsonConvert.DeserializeObject<GartaTro.AssetType.Ssh.DataModel.Kubernetes.NodeVolumeAttachments.KubernetesNodeVolumeAttachmentsRoot>(volumeAttachmentResponse);
            if (volumeAttachmentItems != null && volumeAttachmentItems.Items != null)
            {
                foreach (var sourceNodeVolAttachment in volumeAttachmentItems.Items)
                {
                    // Duplicates are checked by UID, ignoring case, against the stored list only.
                    // Two items with the same UID in one response are therefore both added. An
                    // item with no metadata has a null Uid, which never equals a stored one.
                    if (this._info.KubernetesInformation.NodeVolumeAttachments.Any(x => x.UID.Equals(sourceNodeVolAttachment.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - detected this item {sourceNodeVolAttachment.Metadata?.Uid} was already scanned ... skipping ");
                        continue;
                    }
                    Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - Starting to build KubernetesNodeVolumeAttachment for {sourceNodeVolAttachment.Metadata?.Name} ...");
                    KubernetesNodeVolumeAttachment newNodeAttachment = new KubernetesNodeVolumeAttachment();
                    newNodeAttachment.VolumeAttachmentName = sourceNodeVolAttachment.Metadata?.Name;
                    newNodeAttachment.UID = sourceNodeVolAttachment.Metadata?.Uid;
                    newNodeAttachment.NodeName = sourceNodeVolAttachment.Spec?.NodeName;
                    // Every attachment from this call gets the same cluster string supplied by the
                    // caller.
                    newNodeAttachment.Cluster = clusterIp;
                    // A missing status or attached flag is recorded as not attached rather than
                    // left null.
                    newNodeAttachment.IsAttached = sourceNodeVolAttachment.Status?.Attached ?? false;
                    newNodeAttachment.Attacher = sourceNodeVolAttachment.Spec?.Attacher;
                    // Source keeps only the persistent volume name. A source without one leaves it
                    // null.
                    newNodeAttachment.Source = sourceNodeVolAttachment.Spec?.Source?.PersistentVolumeName;
                    newNodeAttachment.CreationTimeStamp = sourceNodeVolAttachment.Metadata?.CreationTimestamp;
                    newNodeAttachment.DeletionTimeStamp = sourceNodeVolAttachment.Metadata?.DeletionTimestamp;
                    newNodeAttachment.DeletionGracePeriodSeconds = sourceNodeVolAttachment.Metadata?.DeletionGracePeriodSeconds;
                    // The device WWN, FC WWPNs, LUN address and the two portal/target pairs are
                    // copied as strings from the status attachment metadata. Each stays null when
                    // Status or AttachmentMetadata is absent.
                    newNodeAttachment.DeviceWwn = sourceNodeVolAttachment.Status?.AttachmentMetadata?.DEVICEWWN;
                    newNodeAttachment.Fcwwpn0 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.FCWWPN0;
                    newNodeAttachment.Fcwwpn1 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.FCWWPN1;
                    newNodeAttachment.LunAddress = sourceNodeVolAttachment.Status?.AttachmentMetadata?.LUNADDRESS;
                    newNodeAttachment.Portal0 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.PORTAL0;
                    newNodeAttachment.Portal1 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.PORTAL1;
                    newNodeAttachment.Target0 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.TARGET0;
                    newNodeAttachment.Target1 = sourceNodeVolAttachment.Status?.AttachmentMetadata?.TARGET1;
                    sets.Add(newNodeAttachment);
                }
                Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - END Collecting node volume attachment information for host {this._config.Host}...");
                // The list is replaced only when the response parsed and held an items array.
                // Empty output or a missing array leaves the earlier list unchanged. The stored
                // attachments stay ahead of the new ones.
                sets.InsertRange(0, this._info.KubernetesInformation.NodeVolumeAttachments);
                // A new list object is assigned, and the old list is not modified, so any earlier
                // reference to it does not see the new items.
                this._info.KubernetesInformation.NodeVolumeAttachments = sets;
            }
        }
        /// <summary>
        /// kubectl cluster-info
        /// Get Cluster Informaton(ip address is useful).
        /// </summary>
        private async Task<string> GetKubernetesClusterIpForHost(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - START fetching the ClusterIP for host {this._config.Host}...");
            // An empty string is returned whenever no URL can be found.
            string clusterIp = string.Empty;
            var clusterInfoResponse = await this.Connector.ExecuteCommand($"kubectl cluster-info", progress, cancellationToken, SshExecOptions.Optional, 30);
            // The output must contain "running at" in that exact case; otherwise no parsing is
            // tried.
            if (!String.IsNullOrWhiteSpace(clusterInfoResponse) && clusterInfoResponse.Contains("running at"))
            {
                Regex r = new Regex(@"\b(?:https?://.)\S+\b");
                //split text by carriage returns
                using (StringReader reader = new StringReader(clusterInfoResponse))
                {
                    // Only the first line is read, so URLs listed on later lines are ignored. If
                    // the output begins with a line break, this line is empty, and the method
                    // returns an empty string.
                    var firstLine = reader.ReadLine();
                    Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - In GetKubernetesClusterIpForHost() ... output for host {this._config.Host} is {firstLine} ... removing ANSI characters now.");
                    //trying to remove the ANSI characters for color (this can be envrionment dependent or type of kubernetes)
                    //refs:
                    //https://stackoverflow.com/questions/40186316/erase-with-regex
                    //https://stackoverflow.com/questions/14002954/c-sharp-regex-to-remove-all-escape-sequences-in-a-string
                    //https://stackoverflow.com/questions/712788/regex-to-remove-all-ansi-color-sequences
                    string escapeControlcharacterLine = System.Text.RegularExpressions.Regex.Replace(firstLine, @"\x1b\[[0-9;]*m", String.Empty);
                    // The regex runs on the cleaned line. Without cleaning, a color reset such as
                    // ESC[0m right after the URL is non-space text, so \S+ would pull it into the
                    // match up to its final "m".
                    Match m = r.Match(escapeControlcharacterLine);
                    // Regex.Match returns a failed Match rather than null, so the blank Value
                    // check is what detects no match.
                    if (m != null && !string.IsNullOrWhiteSpace(m.Value))
                    {
                        Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - In GetKubernetesClusterIpForHost() ... successfully found the ClusterIP for host {this._config.Host}: {m.Value}");
                        // The stored value is the whole matched URL, with scheme and port, not a
                        // bare address.
                        clusterIp = m.Value;
                    }
                }
            }
            return clusterIp;
        }

        /// <summary>
        ///kubectl get PersistentVolumeclaims --all-namespaces -o json |jq -c
        ///Get Pvcs and match the above pv with appropriate namespace and pvc..
        /// </summary>
        private async Task RunKubernetesPersistentVolumeClaimsAsync(string clusterIp, List<KubernetesPodAndContainers> pods, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Records each claim's phase, capacity, mode, volume, class and first access mode.
            // When a pod mounts the claim, it also records that pod's name and node.
            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - START Collecting PersistentVolumeClaims information for host {this._config.Host}...");
            List<KubernetesPersistentVolumeClaims> items = new List<KubernetesPersistentVolumeClaims>();
            // All namespaces are listed, and jq -c compacts the output to one line.
            var pvcResponse = await this.Connector.ExecuteCommand($"kubectl get PersistentVolumeclaims --all-namespaces -o json |jq -c", progress, cancellationToken, SshExecOptions.Optional, 30);
            // Empty output skips parsing, but control still reaches the merge below, which then
            // holds only the earlier claims.
            if (!String.IsNullOrWhiteSpace(pvcResponse))
            {
                // Malformed JSON throws out of this method, so the merge below is skipped and the
                // stored list is kept as is.
                var pvResponse = JsonConvert.DeserializeObject<GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumeClaims.KubernetesPersistentVolumeClaimsRoot>(pvcResponse);
                if (pvResponse != null)
                {
                    foreach (var source in pvResponse.Items)
                    {
                        // Duplicates are checked by UID, ignoring case, against claims stored by
                        // earlier runs only, not against claims added in this loop.
                        if (this._info.KubernetesInformation.PersistentVolumeClaims.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                            continue;
                        }
                        Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - starting to build PersistentVolumeClaims: {source.Metadata?.Name} ...");
                        KubernetesPersistentVolumeClaims newClaim = new KubernetesPersistentVolumeClaims();
                        newClaim.PersistentVolumeClaimName = source.Metadata?.Name;
                        newClaim.Cluster = clusterIp;
                        newClaim.Uid = source.Metadata?.Uid;
                        newClaim.NameSpace = source?.Metadata?.Namespace;
                        newClaim.Phase = source.Status?.Phase;
                        // Capacity is read from Status. A claim that has not been bound has no
                        // capacity string to hand to the helper, which is given GiB and Bytes as
                        // its units.
                        newClaim.CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source.Status?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.Bytes);
                        newClaim.VolumeMode = source.Spec?.VolumeMode;
                        newClaim.VolumeName = source.Spec?.VolumeName;
                        newClaim.StorageClassName = source.Spec?.StorageClassName;
                        // Only the first access mode is kept. For example,
                        // ["ReadWriteOnce","ReadOnlyMany"] gives "ReadWriteOnce", and an empty
                        // array gives null.
                        if (source.Spec?.AccessModes != null)
                        {
                            var firstAccessMode = source.Spec.AccessModes.FirstOrDefault();
                            newClaim.AccessMode = firstAccessMode;
                        }

                        // With a null pod list, the node and pod names stay unset.
                        if (pods != null)
                        {
                            // This skips the search when no pod lists any volumes at all.
                            if (pods.Any(x => x.Volumes != null))
                            {
                                //create maps for PersistentVolumeClaims
                                var hasVolume = pods.FirstOrDefault(x => x.Volumes != null && x.Volumes.Any(y => (y.PersistentVolumeClaim?.ClaimName ?? string.Empty).Equals(newClaim.PersistentVolumeClaimName, StringComparison.OrdinalIgnoreCase)));
                                // The match is the first pod with a volume whose claim name equals
                                // this claim's name, ignoring case. If several pods mount the
                                // claim, only the first is recorded. A volume with no claim
                                // compares as an empty string and cannot match a named claim.
                                if (hasVolume != null)
                                {
                                    newClaim.NodeName = hasVolume.NodeName;
                                    newClaim.PodName = hasVolume.PodName;
                                }
                            }
                        }

                        // The claim is added whether or not a pod was found for it.
                        items.Add(newClaim);
                    }
                }
            }
            Trace.Log(LogLevel.Verbose, $"SshAdapter.Kubernetes - END Collecting PersistentVolumeClaims information for host {this._config.Host}...");
            // The claim list is always replaced, with its earlier claims followed by this run's.
            items.InsertRange(0, this._info.KubernetesInformation.PersistentVolumeClaims);
            // The merged list replaces the stored reference with a new object; the old list is not
            // modified.
            this._info.KubernetesInformation.PersistentVolumeClaims = items;
        }
    }
}
