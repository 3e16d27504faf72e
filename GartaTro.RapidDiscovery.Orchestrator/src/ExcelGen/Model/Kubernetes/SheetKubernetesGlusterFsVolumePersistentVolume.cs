/*
 * Models one row of the GlusterFS volume persistent volume sheet. It holds the thirteen properties
 * common to every persistent volume row class here, followed by the GlusterFS Path and a Read Only
 * flag kept as text.
 */
using GartaTro.ExcelGeneration.Attributes;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Glusterfs Volume")]
    public class SheetKubernetesGlusterFsVolumePersistentVolume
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
        /// Capacity alone uses the positional Column constructor, which sets a NUMERIC data type
        /// and the NUMBERFORMAT2 style. Its double type means an unset value is 0.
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

        /// <summary>
        /// Path is the GlusterFS-specific field in this row, while the other columns repeat those
        /// of the sibling persistent volume sheets.
        /// </summary>
        [Column(Name = "Path")]
        public string Path { get; set; }

        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }

        [Column(Name = "Creation Time")]
        public DateTime? CreationTime { get; set; }
    }
}
