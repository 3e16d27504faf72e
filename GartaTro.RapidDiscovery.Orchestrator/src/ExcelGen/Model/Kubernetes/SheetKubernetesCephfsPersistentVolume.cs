/*
 * Row shape for a worksheet of CephFS-backed persistent volumes: auto-properties only, with Sheet
 * and Column attributes carrying the sheet title and header text. Its first thirteen properties,
 * through VolumeSource, repeat those of the other persistent-volume sheet classes with identical
 * headers. A change to a shared column has to be made in each class; Path and ReadOnly are the
 * CephFS-specific ones.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Cephfs")]
    public class SheetKubernetesCephfsPersistentVolume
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
        /// Only column here declared with the positional constructor, which adds a Number data type
        /// and a style index; an unset double stays 0, the same as a zero-size volume.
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

        [Column(Name = "Path")]
        public String Path { get; set; }

        [Column(Name = "Read Only")]
        public String ReadOnly { get; set; }

        /// <summary>
        /// Nullable, so an unknown creation time stays null; the header reads "Creation", as in the
        /// GCE sheet.
        /// </summary>
        [Column(Name = "Creation")]
        public DateTime? CreationTime { get; set; }


    }
}
