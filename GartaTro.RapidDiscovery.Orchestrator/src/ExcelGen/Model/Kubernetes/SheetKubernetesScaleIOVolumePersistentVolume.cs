/*
 * Holds one row of the ScaleIO Volume persistent volume worksheet, titled by the Sheet attribute,
 * with each Column attribute naming the header of the property below it. After the common
 * persistent volume columns and Filesystem Type, it adds Gateway, Protection Domain, Storage Mode,
 * Storage Pool, System and Volume Name, all as plain text.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;


namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - ScaleIO Volume", false, true)]
    public class SheetKubernetesScaleIOVolumePersistentVolume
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
        /// This is numeric with a two-decimal style. As a plain double, it reads 0 when never
        /// assigned.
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
        
        [Column(Name = "Gateway")]
        public string Gateway { get; set; }
        
        [Column(Name = "Protection Domain")]
        public string ProtectionDomain { get; set; }
        
        [Column(Name = "Storage Mode")]
        public string StorageMode { get; set; }
        
        [Column(Name = "Storage Pool")]
        public string StoragePool { get; set; }
        
        /// <summary>
        /// This property shares its name with the System namespace, so inside this class an
        /// expression beginning with System. binds to the property. DateTime below still resolves
        /// through the using directive, but any other fully qualified System type written here
        /// would need global::System.
        /// </summary>
        [Column(Name = "System")]
        public string System { get; set; }
        
        [Column(Name = "Volume Name")]
        public string VolumeName { get; set; }
        
        /// <summary>
        /// This is kept as a string, so it holds whatever text is assigned rather than a true or
        /// false value.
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
