/*
 * Defines the columns of the "K8 PV - StorageOS Volume" worksheet, with one object per persistent
 * volume backed by a StorageOS volume. Beyond the shared persistent-volume fields, it records the
 * StorageOS volume's own name and namespace, which can differ from the claim's namespace. Every
 * column except capacity and creation time is plain text, filled as supplied.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - StorageOS Volume", false, true)]
    public class SheetKubernetesStorageOsVolumePersistentVolume
    {
        [Column(Name = "Persistent Volume Name")]
        public string PersistentVolumeName { get; set; }
        
        [Column(Name = "UID")]
        public string Uid { get; set; }
        
        [Column(Name = "Cluster")]
        public string Cluster { get; set; }
        
        [Column(Name = "Access Mode")]
        public string AccessMode { get; set; }
        
        [Column(Name = "Volume Mode")]
        public string VolumeMode { get; set; }
        
        [Column(Name = "Phase")]
        public string Phase { get; set; }
        
        /// <summary>
        /// This is a numeric column with two-decimal styling. It expects GiB, because nothing here
        /// converts from bytes, and it defaults to 0 when unset.
        /// </summary>
        [Column("Capacity (GiB)", DataType.Number, 0, DefaultStyleIndex.NumberTwoDecimals)]
        public double CapacityGiB { get; set; }
        
        [Column(Name = "Storage Class Name")]
        public string StorageClassName { get; set; }
        
        [Column(Name = "Reclaim Policy")]
        public string ReclaimPolicy { get; set; }
        
        [Column(Name = "PVC")]
        public string Pvc { get; set; }
        
        [Column(Name = "PVC Name Space")]
        public string PvcNamespace { get; set; }
        
        [Column(Name = "PVC UID")]
        public string PvcUid { get; set; }
        
        [Column(Name = "Volume Source")]
        public string VolumeSource { get; set; }
        
        [Column(Name = "Filesystem Type")]
        public string FsType { get; set; }
        
        /// <summary>
        /// This is the StorageOS-side volume name, which is separate from PersistentVolumeName, the
        /// name of the Kubernetes object.
        /// </summary>
        [Column(Name = "Volume Name")]
        public string VolumeName { get; set; }
        
        /// <summary>
        /// This is the StorageOS namespace of the volume, which is distinct from PvcNamespace, the
        /// namespace of the bound claim.
        /// </summary>
        [Column(Name = "Volume Namespace")]
        public string VolumeNamespace { get; set; }
        
        /// <summary>
        /// This is text rather than bool, so the cell shows the supplied string verbatim.
        /// </summary>
        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }
        
        [Column(Name = "Creation Time")]
        public System.DateTime? CreationTime { get; set; }
    }
}
