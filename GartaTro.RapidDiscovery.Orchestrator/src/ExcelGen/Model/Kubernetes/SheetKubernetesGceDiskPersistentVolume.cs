/*
 * Row shape for a worksheet of GCE persistent-disk volumes: auto-properties only, with Sheet and
 * Column attributes supplying the sheet title and header text. The thirteen properties up to
 * VolumeSource repeat those of the other persistent-volume sheets with the same headers, so a
 * shared column change has to be made in each class. FsType, Partition and PdName hold the
 * disk-specific details.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - GCE Disk")]
    public class SheetKubernetesGceDiskPersistentVolume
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
        /// The positional constructor passes DataType.Number and a style index, which the text-only
        /// columns do not; 0 when unset.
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

        /// <summary>
        /// Held as a string rather than a number, so an unset partition is null rather than 0.
        /// </summary>
        [Column(Name = "Partition")]
        public String Partition { get; set; }

        [Column(Name = "Persistent Disk Name")]
        public String PdName { get; set; }

        [Column(Name = "Read Only")]
        public String ReadOnly { get; set; }

        /// <summary>
        /// Header reads "Creation", matching the CephFS sheet but not the Local, NFS and Photon
        /// sheets.
        /// </summary>
        [Column(Name = "Creation")]
        public DateTime? CreationTime { get; set; }


    }
}
