/*
 * Describes one row of the Cinder persistent volume sheet as settable properties tagged with Sheet
 * and Column attributes. It shares the thirteen leading properties of the other persistent volume
 * row classes, then adds FilesystemType, ReadOnly and VolumeId for Cinder-backed volumes.
 */
using GartaTro.ExcelGeneration.Attributes;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Cinder")]
    public class SheetKubernetesCinderPersistentVolume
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
        /// Capacity is the only numeric column. The positional Column arguments set its NUMERIC
        /// data type and NUMBERFORMAT2 style, and an unset value reads as 0 rather than empty.
        /// </summary>
        [Column(
            "Capacity (GiB)",
            ExcelGeneration.Models.DataType.NUMERIC,
            0,
            ExcelGeneration.Generators.DefaultStyleIndex.NUMBERFORMAT2)]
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
        public string FilesystemType { get; set; }

        /// <summary>
        /// Read-only state is kept as a string, not a bool, so whatever text the caller sets is
        /// carried through as is.
        /// </summary>
        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }

        [Column(Name = "Volume ID")]
        public string VolumeId { get; set; }

        [Column(Name = "Creation")]
        public DateTime? CreationTime { get; set; }
    }
}
