/*
 * Declares the row shape for a worksheet titled "K8 PV - AWS EBS", where each object holds one
 * persistent volume backed by an AWS EBS volume and each property is tagged with its column
 * header. The class only holds data: whatever fills it must already give sizes in GiB and text in
 * display form, because nothing here converts or checks values.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - AWS EBS", false, true)]
    public class SheetKubernetesAwsEbsPersistentVolume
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
        /// Unlike the text columns, this one uses the positional Column form to declare a Number
        /// type with the NumberTwoDecimals style. As a non-nullable double, it holds 0 when left
        /// unset, so an unknown size cannot be told apart from a true zero.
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
        
        [Column(Name = "Partition")]
        public string Partition { get; set; }
        
        /// <summary>
        /// This is a string rather than a bool, so the cell shows whatever text the code filling
        /// the row supplies.
        /// </summary>
        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }
        
        [Column(Name = "Volume ID")]
        public string VolumeId { get; set; }
        
        /// <summary>
        /// This is nullable, so a volume with no known creation time leaves the value null instead
        /// of a default date.
        /// </summary>
        [Column(Name = "Creation Time")]
        public System.DateTime? CreationTime { get; set; }
    }
}
