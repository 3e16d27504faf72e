/*
 * Row shape for a worksheet of NFS-backed persistent volumes, made only of auto-properties whose
 * Sheet and Column attributes give the sheet title and headers. The first thirteen properties,
 * through VolumeSource, are the same set with the same headers as the other persistent-volume
 * sheets; FsType, Server and ReadOnly follow.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - NFS")]
    public class SheetKubernetesNfsPersistentVolume
    {
        [Column(Name = "Persistent Volume Name")]
        public String PersistentVolumeName { get; set; }

        [Column(Name = "UID")]
        public String Uid { get; set; }


        [Column(Name = "Cluster")]
        public String Cluster { get; set; }

        [Column(Name = "Access Mode")]
        public String AccessMode { get; set; }

        [Column(Name = "Volume Mode")]
        public String VolumeMode { get; set; }

        [Column(Name = "Phase")]
        public String Phase { get; set; }

        /// <summary>
        /// The positional form adds a Number data type and a style index; an unset double stays 0,
        /// the same as a zero-size volume.
        /// </summary>
        [Column("Capacity (GiB)", DataType.Number, 0, DefaultStyleIndex.NUMBERTWO)]
        public double CapacityGiB { get; set; }

        [Column(Name = "Storage Class Name")]
        public String StorageClassName { get; set; }

        [Column(Name = "Reclaim Policy")]
        public String ReclaimPolicy { get; set; }

        [Column(Name = "PVC")]
        public String Pvc { get; set; }

        [Column(Name = "PVC Name Space")]
        public String PvcNamespace { get; set; }

        [Column(Name = "PVC UID")]
        public String PvcUid { get; set; }

        [Column(Name = "Volume Source")]
        public String VolumeSource { get; set; }

        [Column(Name = "Filesystem Type")]
        public String FsType { get; set; }

        [Column(Name = "Server")]
        public String Server { get; set; }

        /// <summary>
        /// Held as a string, not a bool as in the CSI driver sheet, so null means no value was set.
        /// </summary>
        [Column(Name = "Read Only")]
        public String ReadOnly { get; set; }

        [Column(Name = "Creation Time")]
        public DateTime? CreationTime { get; set; }


    }
}
