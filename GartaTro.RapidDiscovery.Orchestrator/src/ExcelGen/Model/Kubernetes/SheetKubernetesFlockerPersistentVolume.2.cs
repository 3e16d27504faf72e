/*
 * Holds one row of the Flocker persistent volume sheet. It uses the same thirteen leading
 * properties as the other persistent volume row classes and adds the Flocker dataset name and
 * UUID. Unlike the Azure File, Cinder, GlusterFS and iSCSI rows, it has no Read Only column.
 */
using GartaTro.ExcelGeneration.Attributes;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Flocker")]
    public class SheetKubernetesFlockerPersistentVolume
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
        /// The positional Column form marks capacity as NUMERIC with the NUMBERFORMAT2 style.
        /// Because it is a plain double, it is 0 when not set.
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

        [Column(Name = "Dataset Name")]
        public string DatasetName { get; set; }

        [Column(Name = "Dataset UUID")]
        public string DatasetUuid { get; set; }

        /// <summary>
        /// The type is nullable, so a volume with no known creation time can be left null instead
        /// of taking a default DateTime.
        /// </summary>
        [Column(Name = "Creation Time")]
        public DateTime? CreationTime { get; set; }
    }
}
