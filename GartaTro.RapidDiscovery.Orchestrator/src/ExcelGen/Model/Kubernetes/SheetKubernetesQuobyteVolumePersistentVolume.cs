/*
 * Models one row of the Quobyte Volume persistent volume worksheet, titled by the Sheet attribute,
 * with each Column attribute naming the header of the property below it. Unlike the other
 * persistent volume sheet models here, it has no Filesystem Type column. After Volume Source, it
 * carries Group, Volume ID, Tenant and Volume instead.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;


namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Quobyte Volume", false, true)]
    public class SheetKubernetesQuobyteVolumePersistentVolume
    {

        [Column(Name = "Persistent Volume Name")]
        public string PersistentVolumeName { get; set; }
        
        /// <summary>
        /// UID and PVC UID are separate columns: the first identifies the persistent volume itself,
        /// and the second identifies the claim recorded against it.
        /// </summary>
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
        /// This is declared as a number shown with two decimals. Left unset, the double holds 0.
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
        
        [Column(Name = "Group")]
        public string Group { get; set; }
        
        [Column(Name = "Volume ID")]
        public string VolumeID { get; set; }
        
        [Column(Name = "Tenant")]
        public string Tenant { get; set; }
        
        [Column(Name = "Volume")]
        public string Volume { get; set; }
        
        /// <summary>
        /// This is text, not bool, so whatever string the caller assigns is what the row holds.
        /// </summary>
        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }
        
        /// <summary>
        /// This is nullable, so a missing creation time stays null.
        /// </summary>
        [Column(Name = "Creation Time")]
        public DateTime? CreationTime { get; set; }
        
    }
}
