/*
 * Persistent volume list printed by "kubectl get PersistentVolume -o json". Each volume source
 * block is mapped with the fields the SSH collector copies; flags and numbers that the domain
 * models keep as text (readOnly, lun) are read as text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes
{
    public class KubernetesPersistentVolumesRoot
    {
        [JsonProperty("items", NullValueHandling = NullValueHandling.Ignore)]
        public List<Item>? Items { get; set; }

    }

    public class Item
    {
        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata? Metadata { get; set; }

        [JsonProperty("spec", NullValueHandling = NullValueHandling.Ignore)]
        public Spec? Spec { get; set; }

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public Status? Status { get; set; }

    }

    public class Metadata
    {
        [JsonProperty("creationTimestamp", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreationTimestamp { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }

    }

    public class Status
    {
        [JsonProperty("phase", NullValueHandling = NullValueHandling.Ignore)]
        public string? Phase { get; set; }

    }

    public class Spec
    {
        [JsonProperty("accessModes", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? AccessModes { get; set; }

        [JsonProperty("awsElasticBlockStore", NullValueHandling = NullValueHandling.Ignore)]
        public AwsElasticBlockStore? AwsElasticBlockStore { get; set; }

        [JsonProperty("azureDisk", NullValueHandling = NullValueHandling.Ignore)]
        public AzureDisk? AzureDisk { get; set; }

        [JsonProperty("azureFile", NullValueHandling = NullValueHandling.Ignore)]
        public AzureFile? AzureFile { get; set; }

        [JsonProperty("capacity", NullValueHandling = NullValueHandling.Ignore)]
        public Capacity? Capacity { get; set; }

        [JsonProperty("cephfs", NullValueHandling = NullValueHandling.Ignore)]
        public CephFs? CephFs { get; set; }

        [JsonProperty("cinder", NullValueHandling = NullValueHandling.Ignore)]
        public Cinder? Cinder { get; set; }

        [JsonProperty("claimRef", NullValueHandling = NullValueHandling.Ignore)]
        public ClaimRef? ClaimRef { get; set; }

        [JsonProperty("csi", NullValueHandling = NullValueHandling.Ignore)]
        public Csi? Csi { get; set; }

        [JsonProperty("fc", NullValueHandling = NullValueHandling.Ignore)]
        public FibreChannel? FibreChannel { get; set; }

        [JsonProperty("flexVolume", NullValueHandling = NullValueHandling.Ignore)]
        public FlexVolume? FlexVolume { get; set; }

        [JsonProperty("flocker", NullValueHandling = NullValueHandling.Ignore)]
        public Flocker? Flocker { get; set; }

        [JsonProperty("gcePersistentDisk", NullValueHandling = NullValueHandling.Ignore)]
        public GcePersistentDisk? GcePersistentDisk { get; set; }

        [JsonProperty("glusterfs", NullValueHandling = NullValueHandling.Ignore)]
        public GlusterFs? GlusterFs { get; set; }

        [JsonProperty("iscsi", NullValueHandling = NullValueHandling.Ignore)]
        public Iscsi? Iscsi { get; set; }

        [JsonProperty("local", NullValueHandling = NullValueHandling.Ignore)]
        public Local? Local { get; set; }

        [JsonProperty("nfs", NullValueHandling = NullValueHandling.Ignore)]
        public Nfs? Nfs { get; set; }

        [JsonProperty("persistentVolumeReclaimPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? PersistentVolumeReclaimPolicy { get; set; }

        [JsonProperty("photonPersistentDisk", NullValueHandling = NullValueHandling.Ignore)]
        public PhotonPersistentDisk? PhotonPersistentDisk { get; set; }

        [JsonProperty("portworxVolume", NullValueHandling = NullValueHandling.Ignore)]
        public PortworxVolume? PortworxVolume { get; set; }

        [JsonProperty("quobyte", NullValueHandling = NullValueHandling.Ignore)]
        public Quobyte? Quobyte { get; set; }

        [JsonProperty("rbd", NullValueHandling = NullValueHandling.Ignore)]
        public Rbd? Rbd { get; set; }

        [JsonProperty("scaleIO", NullValueHandling = NullValueHandling.Ignore)]
        public ScaleIo? ScaleIo { get; set; }

        [JsonProperty("storageClassName", NullValueHandling = NullValueHandling.Ignore)]
        public string? StorageClassName { get; set; }

        [JsonProperty("storageos", NullValueHandling = NullValueHandling.Ignore)]
        public StorageOs? StorageOs { get; set; }

        [JsonProperty("volumeMode", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeMode { get; set; }

        [JsonProperty("vsphereVolume", NullValueHandling = NullValueHandling.Ignore)]
        public VSphereVolume? VSphereVolume { get; set; }

    }

    public class Capacity
    {
        [JsonProperty("storage", NullValueHandling = NullValueHandling.Ignore)]
        public string? Storage { get; set; }

    }

    public class ClaimRef
    {
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("namespace", NullValueHandling = NullValueHandling.Ignore)]
        public string? Namespace { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }

    }

    public class AwsElasticBlockStore
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("partition", NullValueHandling = NullValueHandling.Ignore)]
        public int Partition { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

        [JsonProperty("volumeID", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeId { get; set; }

    }

    public class AzureDisk
    {
        [JsonProperty("cachingMode", NullValueHandling = NullValueHandling.Ignore)]
        public string? CachingMode { get; set; }

        [JsonProperty("diskName", NullValueHandling = NullValueHandling.Ignore)]
        public string? DiskName { get; set; }

        [JsonProperty("diskURI", NullValueHandling = NullValueHandling.Ignore)]
        public string? DiskUri { get; set; }

        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("kind", NullValueHandling = NullValueHandling.Ignore)]
        public string? Kind { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

    }

    public class AzureFile
    {
        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

        [JsonProperty("secretName", NullValueHandling = NullValueHandling.Ignore)]
        public string? SecretName { get; set; }

        [JsonProperty("shareName", NullValueHandling = NullValueHandling.Ignore)]
        public string? ShareName { get; set; }

    }

    public class CephFs
    {
        [JsonProperty("path", NullValueHandling = NullValueHandling.Ignore)]
        public string? Path { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

    }

    public class Cinder
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

        [JsonProperty("volumeID", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeId { get; set; }

    }

    public class Csi
    {
        [JsonProperty("driver", NullValueHandling = NullValueHandling.Ignore)]
        public string? Driver { get; set; }

        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("volumeAttributes", NullValueHandling = NullValueHandling.Ignore)]
        public VolumeAttributes? VolumeAttributes { get; set; }

        [JsonProperty("volumeHandle", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeHandle { get; set; }

    }

    public class VolumeAttributes
    {
        [JsonProperty("arrayID", NullValueHandling = NullValueHandling.Ignore)]
        public string? ArrayID { get; set; }

        [JsonProperty("protocol", NullValueHandling = NullValueHandling.Ignore)]
        public string? Protocol { get; set; }

        [JsonProperty("csi.storage.k8s.io/pvc/name", NullValueHandling = NullValueHandling.Ignore)]
        public string? PvcName { get; set; }

        [JsonProperty("storageInstance", NullValueHandling = NullValueHandling.Ignore)]
        public string? StorageInstance { get; set; }

        [JsonProperty("volume", NullValueHandling = NullValueHandling.Ignore)]
        public string? Volume { get; set; }

        [JsonProperty("volumeGroup", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeGroup { get; set; }

    }

    public class FibreChannel
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("lun", NullValueHandling = NullValueHandling.Ignore)]
        public string? Lun { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

        [JsonProperty("targetWWNs", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? TargetWwns { get; set; }

        [JsonProperty("wwids", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? Wwids { get; set; }

    }

    public class FlexVolume
    {
        [JsonProperty("driver", NullValueHandling = NullValueHandling.Ignore)]
        public string? Driver { get; set; }

        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

    }

    public class GcePersistentDisk
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("partition", NullValueHandling = NullValueHandling.Ignore)]
        public string? Partition { get; set; }

        [JsonProperty("pdName", NullValueHandling = NullValueHandling.Ignore)]
        public string? PdName { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

    }

    public class GlusterFs
    {
        [JsonProperty("endpoints", NullValueHandling = NullValueHandling.Ignore)]
        public string? Endpoints { get; set; }

        [JsonProperty("path", NullValueHandling = NullValueHandling.Ignore)]
        public string? Path { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

    }

    public class Iscsi
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("initiatorName", NullValueHandling = NullValueHandling.Ignore)]
        public string? InitiatorName { get; set; }

        [JsonProperty("iqn", NullValueHandling = NullValueHandling.Ignore)]
        public string? Iqn { get; set; }

        [JsonProperty("iscsiInterface", NullValueHandling = NullValueHandling.Ignore)]
        public string? IscsiInterface { get; set; }

        [JsonProperty("lun", NullValueHandling = NullValueHandling.Ignore)]
        public string? Lun { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

        [JsonProperty("targetPortal", NullValueHandling = NullValueHandling.Ignore)]
        public string? TargetPortal { get; set; }

    }

    public class Local
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("path", NullValueHandling = NullValueHandling.Ignore)]
        public string? Path { get; set; }

    }

    public class Nfs
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("path", NullValueHandling = NullValueHandling.Ignore)]
        public string? Path { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

        [JsonProperty("server", NullValueHandling = NullValueHandling.Ignore)]
        public string? Server { get; set; }

    }

    public class PhotonPersistentDisk
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("pdID", NullValueHandling = NullValueHandling.Ignore)]
        public string? PdId { get; set; }

    }

    public class PortworxVolume
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

        [JsonProperty("volumeID", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeId { get; set; }

    }

    public class Quobyte
    {
        [JsonProperty("group", NullValueHandling = NullValueHandling.Ignore)]
        public string? Group { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

        [JsonProperty("registry", NullValueHandling = NullValueHandling.Ignore)]
        public string? Registry { get; set; }

        [JsonProperty("tenant", NullValueHandling = NullValueHandling.Ignore)]
        public string? Tenant { get; set; }

        [JsonProperty("volume", NullValueHandling = NullValueHandling.Ignore)]
        public string? Volume { get; set; }

        [JsonProperty("volumeID", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeId { get; set; }

    }

    public class Rbd
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("image", NullValueHandling = NullValueHandling.Ignore)]
        public string? Image { get; set; }

        [JsonProperty("pool", NullValueHandling = NullValueHandling.Ignore)]
        public string? Pool { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

    }

    public class ScaleIo
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("gateway", NullValueHandling = NullValueHandling.Ignore)]
        public string? Gateway { get; set; }

        [JsonProperty("protectionDomain", NullValueHandling = NullValueHandling.Ignore)]
        public string? ProtectionDomain { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

        [JsonProperty("storageMode", NullValueHandling = NullValueHandling.Ignore)]
        public string? StorageMode { get; set; }

        [JsonProperty("storagePool", NullValueHandling = NullValueHandling.Ignore)]
        public string? StoragePool { get; set; }

        [JsonProperty("system", NullValueHandling = NullValueHandling.Ignore)]
        public string? System { get; set; }

        [JsonProperty("volumeName", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeName { get; set; }

    }

    public class StorageOs
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReadOnly { get; set; }

        [JsonProperty("volumeName", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeName { get; set; }

        [JsonProperty("volumeNamespace", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeNamespace { get; set; }

    }

    public class VSphereVolume
    {
        [JsonProperty("fsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("volumePath", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumePath { get; set; }

    }

    /// <summary>
    /// The flocker block carries the dataset fields directly; the collector reads them through
    /// Metadata, which is this same block.
    /// </summary>
    public class Flocker
    {
        [JsonProperty("datasetName", NullValueHandling = NullValueHandling.Ignore)]
        public string? DatasetName { get; set; }

        [JsonProperty("datasetUUID", NullValueHandling = NullValueHandling.Ignore)]
        public string? DatasetUuid { get; set; }

        [JsonIgnore]
        public Flocker Metadata => this;
    }
}
