/*
 * Lays out the "K8 PV - vSphere Volume" worksheet, where each object describes one persistent
 * volume backed by vSphere storage. It repeats the shared persistent-volume columns and adds the
 * datastore path of the backing disk. Sizes must arrive in GiB, and creation time may be absent.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - vSphere Volume", false, true)]
    public class SheetKubernetesVSphereVolumePersistentVolume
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
        /// The value is written as a number with two decimals; for example, 2 appears as 2.00. An
        /// unset value reads 0.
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
        
        /// <summary>
        /// The property name FilesystemType matches the CSI sheet, while the AWS EBS and StorageOS
        /// classes use FsType under the same header.
        /// </summary>
        [Column(Name = "Filesystem Type")]
        public string FilesystemType { get; set; }
        
        /// <summary>
        /// This holds the path of the backing vSphere disk, kept as text.
        /// </summary>
        [Column(Name = "Volume Path")]
        public string VolumePath { get; set; }
        
        [Column(Name = "Creation Time")]
        public System.DateTime? CreationTime { get; set; }
    }
}
