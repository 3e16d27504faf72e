/*
 * Represents one row of the RBD Volume persistent volume worksheet, titled by the Sheet attribute,
 * with each Column attribute naming the header of the property below it. It shares the common
 * persistent volume columns with the other sheet models here and adds Image and Pool after
 * Filesystem Type.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;


namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - RBD Volume", false, true)]
    public class SheetKubernetesRbdVolumePersistentVolume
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
        /// This is the only column in this model given a data type and style: numeric, with two
        /// decimals. If unset, the double holds 0.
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
        
        [Column(Name = "Image")]
        public string Image { get; set; }
        
        [Column(Name = "Pool")]
        public string Pool { get; set; }
        
        /// <summary>
        /// This is a string rather than bool, so the assigned text is carried as is.
        /// </summary>
        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }
        
        /// <summary>
        /// This is nullable, so an unknown creation time stays null rather than becoming
        /// DateTime.MinValue.
        /// </summary>
        [Column(Name = "Creation Time")]
        public DateTime? CreationTime { get; set; }
        
    }
}
