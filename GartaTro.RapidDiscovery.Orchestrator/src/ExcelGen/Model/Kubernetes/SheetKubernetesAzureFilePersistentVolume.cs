/*
 * Defines one row of the Azure File persistent volume sheet as a bag of settable properties. The
 * class carries a Sheet attribute, and each property carries a Column attribute with its header
 * label. The first thirteen properties, up to VolumeSource, match those of the other persistent
 * volume row classes here. Only ShareName and ReadOnly are specific to Azure File.
 */
using GartaTro.ExcelGeneration.Attributes;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - Azure File")]
    public class SheetKubernetesAzureFilePersistentVolume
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
        /// Unlike the string columns, this one uses the positional Column form to set a NUMERIC
        /// data type and the NUMBERFORMAT2 style. As a non-nullable double, it holds 0 unless it is
        /// set.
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

        [Column(Name = "Share Name")]
        public string ShareName { get; set; }

        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }

        [Column(Name = "Creation Time")]
        public DateTime? CreationTime { get; set; }
    }
}
