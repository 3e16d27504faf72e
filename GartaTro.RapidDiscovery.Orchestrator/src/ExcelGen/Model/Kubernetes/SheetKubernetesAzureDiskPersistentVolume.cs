/*
 * Holds one row of the Azure Disk persistent volume worksheet: the Sheet attribute gives the sheet
 * its title, and each Column attribute gives the header for the property below it. No property
 * computes or checks anything, so whatever text, number or date a caller assigns is exactly what
 * the row carries.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;


namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Azure Disk", false, true)]
    public class SheetKubernetesAzureDiskPersistentVolume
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
        /// Unlike the text columns, capacity is declared as a number with a two-decimal style.
        /// Because it is a non-nullable double, an unset capacity holds 0, not null.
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
        
        [Column(Name = "Caching Mode")]
        public string CachingMode { get; set; }
        
        /// <summary>
        /// This is text, not bool, so the value is whatever string the caller assigns.
        /// </summary>
        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }
        
        [Column(Name = "Disk Name")]
        public string DiskName { get; set; }
        
        [Column(Name = "Kind")]
        public string Kind { get; set; }
        
        /// <summary>
        /// This is nullable, so a volume with no known creation time can stay null instead of
        /// taking the default DateTime.
        /// </summary>
        [Column(Name = "Creation Time")]
        public DateTime? CreationTime { get; set; }
        
    }
}
