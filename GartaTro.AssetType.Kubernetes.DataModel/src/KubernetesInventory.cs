/*
 * Collects everything gathered for one asset into a single object: a few cluster-level values plus
 * one list per kind of resource, with a separate typed list for each persistent-volume source. The
 * constructor fills every list property with an empty list, so code can add to any of them at once
 * without a null check. Only AssetName is taken from the caller. No list is typed as the shared
 * KubernetesPersistentVolume base, so a volume has to go into the list of its own derived type to
 * be kept.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesInventory
    {
        /// <summary>
        /// assetName is stored as given, with no check, so a null or empty name is kept as it is.
        /// </summary>
        public KubernetesInventory(string assetName)
        {
            AssetName = assetName;
            // Each list starts empty. The order of these assignments has no effect because none of
            // them reads another.
            Nodes = new List<KubernetesNode>();
            PodsAndContainers = new List<KubernetesPodAndContainers>();
            StatefulSets = new List<KubernetesStatefulSet>();
            ReplicaSets = new List<KubernetesReplicaSet>();
            StorageClasses = new List<KubernetesStorageClass>();
            VolumeSnapshotContents = new List<KubernetesVolumeSnapshotContent>();
            VolumeSnapshots = new List<KubernetesVolumeSnapshot>();
            NodeVolumeAttachments = new List<KubernetesNodeVolumeAttachment>();
            PersistentVolumeClaims = new List<KubernetesPersistentVolumeClaims>();
            Volumes = new List<KubernetesVolume>();
            // From here on each persistent-volume source gets its own list. A
            // List<KubernetesNfsPersistentVolume>, for example, rejects a plain
            // KubernetesPersistentVolume at compile time.
            CsiPersistentVolumes = new List<KubernetesCsiPersistentVolume>();
            VSpherePersistentVolumes = new List<KubernetesVSphereVolumePersistentVolume>();
            AwsEbsPersistentVolumes = new List<KubernetesAwsEbsPersistentVolume>();
            StorageOsVolumePersistentVolumes = new List<KubernetesStorageOsPersistentVolume>();
            ScaleIOVolumePersistentVolumes = new List<KubernetesScaleIOPersistentVolume>();
            RbdVolumePersistentVolumes = new List<KubernetesRbdPersistentVolume>();
            QuobyteVolumePersistentVolumes = new List<KubernetesQuobytePersistentVolume>();
            PortworxVolumePersistentVolumes = new List<KubernetesPortworxPersistentVolume>();
            PhotonPdVolumePersistentVolumes = new List<KubernetesPhotonPdPersistentVolume>();
            NfsPersistentVolumes = new List<KubernetesNfsPersistentVolume>();
            AzureDiskPersistentVolumes = new List<KubernetesAzureDiskPersistentVolume>();
            LocalPersistentVolumes = new List<KubernetesLocalPersistentVolume>();
            GceDiskPersistentVolumes = new List<KubernetesGceDiskPersistentVolume>();
            CephfsPersistentVolumes = new List<KubernetesCephfsPersistentVolume>();
            CinderPersistentVolumes = new List<KubernetesCinderPersistentVolume>();
            FibreChannelPersistentVolumes = new List<KubernetesFibreChannelPersistentVolume>();
            FlexVolumePersistentVolumes = new List<KubernetesFlexVolumePersistentVolume>();
            FlockerPersistentVolumes = new List<KubernetesFlockerPersistentVolume>();
            GlusterFsVolumePersistentVolumes = new List<KubernetesGlusterFsVolumePersistentVolume>();
            IscsiDiskPersistentVolumes = new List<KubernetesIscsiDiskPersistentVolume>();
            AzureFilePersistentVolumes = new List<KubernetesAzureFilePersistentVolume>();
            // All 32 list properties declared below are assigned in this constructor, CsiDrivers
            // included. A new list property must be added here too, or it stays null.
            CsiDrivers = new List<KubernetesCsiDriver>();  

        }

        /// <summary>
        /// Only AssetName is set by the constructor; the four text properties after it stay null
        /// until assigned.
        /// </summary>
        public string AssetName { get; set; }
        /// <summary>
        /// Cluster, Username, Status and Message line up with the four properties of
        /// KubernetesClusterTargetInformation, whose ClusterIp is named Cluster here. Nothing in
        /// this class copies values between them.
        /// </summary>
        public string Cluster { get; set; }
        public string Username { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The list setters are public, so a caller can replace a list or set it to null, which
        /// undoes the empty-list guarantee from the constructor.
        /// </summary>
        public List<KubernetesNode> Nodes { get; set; } 
        /// <summary>
        /// Each pod entry carries its own container list, so containers have no separate top-level
        /// list here.
        /// </summary>
        public List<KubernetesPodAndContainers> PodsAndContainers { get; set; } 
        public List<KubernetesStatefulSet> StatefulSets { get; set; }
        public List<KubernetesReplicaSet> ReplicaSets { get; set; }
        public List<KubernetesStorageClass> StorageClasses { get; set; }
        public List<KubernetesVolumeSnapshotContent> VolumeSnapshotContents { get; set; }
        public List<KubernetesVolumeSnapshot> VolumeSnapshots { get; set; }
        public List<KubernetesNodeVolumeAttachment> NodeVolumeAttachments { get; set; }
        public List<KubernetesCsiDriver> CsiDrivers { get; set; }
        public List<KubernetesPersistentVolumeClaims> PersistentVolumeClaims { get; set; }
        public List<KubernetesVolume> Volumes { get; set; }
        /// <summary>
        /// Derived volume types inherit every KubernetesPersistentVolume property, so code that
        /// needs only the shared fields has to walk each of these typed lists in turn.
        /// </summary>
        public List<KubernetesCsiPersistentVolume> CsiPersistentVolumes { get; set; }
        public List<KubernetesVSphereVolumePersistentVolume> VSpherePersistentVolumes { get; set; }
        public List<KubernetesAwsEbsPersistentVolume> AwsEbsPersistentVolumes { get; set; }
        public List<KubernetesStorageOsPersistentVolume> StorageOsVolumePersistentVolumes { get; set; }
        public List<KubernetesScaleIOPersistentVolume> ScaleIOVolumePersistentVolumes { get; set; }
        public List<KubernetesRbdPersistentVolume> RbdVolumePersistentVolumes { get; set; }
        public List<KubernetesQuobytePersistentVolume> QuobyteVolumePersistentVolumes { get; set; }
        public List<KubernetesPortworxPersistentVolume> PortworxVolumePersistentVolumes { get; set; }
        public List<KubernetesPhotonPdPersistentVolume> PhotonPdVolumePersistentVolumes { get; set; }
        public List<KubernetesNfsPersistentVolume> NfsPersistentVolumes { get; set; }
        public List<KubernetesAzureDiskPersistentVolume> AzureDiskPersistentVolumes { get; set; }
        public List<KubernetesLocalPersistentVolume> LocalPersistentVolumes { get; set; }
        public List<KubernetesGceDiskPersistentVolume> GceDiskPersistentVolumes { get; set; }
        public List<KubernetesCephfsPersistentVolume> CephfsPersistentVolumes { get; set; }
        public List<KubernetesCinderPersistentVolume> CinderPersistentVolumes { get; set; }
        public List<KubernetesFibreChannelPersistentVolume> FibreChannelPersistentVolumes { get; set; }
        public List<KubernetesFlexVolumePersistentVolume> FlexVolumePersistentVolumes { get; set; }
        public List<KubernetesFlockerPersistentVolume> FlockerPersistentVolumes { get; set; }
        public List<KubernetesGlusterFsVolumePersistentVolume> GlusterFsVolumePersistentVolumes { get; set; }
        public List<KubernetesIscsiDiskPersistentVolume> IscsiDiskPersistentVolumes { get; set; }
        public List<KubernetesAzureFilePersistentVolume> AzureFilePersistentVolumes { get; set; }
    }
}
