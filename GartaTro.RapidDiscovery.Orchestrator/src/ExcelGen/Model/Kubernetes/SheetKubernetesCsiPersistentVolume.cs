/*
 * Describes one row of the "K8 PV - CSI" worksheet for a persistent volume provisioned through a
 * CSI driver. It shares the common volume columns with the other persistent-volume sheets and adds
 * driver-specific fields such as protocol, array, volume group and handle. Values are stored as
 * given, so the code filling the rows decides their format and units.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - CSI", false, true)]
    public class SheetKubernetesCsiPersistentVolume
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
        /// The size is expected already in GiB and is written as a number with two decimals; for
        /// example, 10.5 shows as 10.50. Because the property is not nullable, it stays 0 when no
        /// value is set.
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
        /// This holds the name of the CSI driver that serves the volume, kept as plain text.
        /// </summary>
        [Column(Name = "CSI Driver")]
        public string CsiDriver { get; set; }
        
        /// <summary>
        /// The header matches the AWS EBS and StorageOS sheets, although those classes name the
        /// property FsType.
        /// </summary>
        [Column(Name = "Filesystem Type")]
        public string FilesystemType { get; set; }
        
        [Column(Name = "Protocol")]
        public string Protocol { get; set; }
        
        [Column(Name = "Array ID")]
        public string ArrayId { get; set; }
        
        [Column(Name = "Volume Group")]
        public string VolumeGroup { get; set; }
        
        /// <summary>
        /// This holds the driver's own identifier for the volume, stored as given without parsing.
        /// </summary>
        [Column(Name = "Volume Handle")]
        public string VolumeHandle { get; set; }
        
        /// <summary>
        /// This is null when no creation time is known, so the cell can stay empty instead of
        /// showing a default date.
        /// </summary>
        [Column(Name = "Creation Time")]
        public System.DateTime? CreationTime { get; set; }
    }
}
