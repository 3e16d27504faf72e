/*
 * Row model for a worksheet of Kubernetes persistent volume claims. Each object pairs a claim with
 * its cluster, pod, node and namespace, plus its access mode, phase and storage details. Every
 * property carries a Column attribute giving its header, and the class has no behaviour of its
 * own.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 Persistent Volume Claims", false, true)]
    public class SheetKubernetesPersistentVolumeClaims
    {
        [Column(Name = "Persistent Volume Claim Name")]
        public string PersistentVolumeClaimName { get; set; }

        [Column(Name = "UID")]
        public string Uid { get; set; }

        [Column(Name = "Cluster")]
        public string Cluster { get; set; }

        [Column(Name = "Pod Name")]
        public string PodName { get; set; }

        [Column(Name = "Node Name")]
        public string NodeName { get; set; }

        [Column(Name = "Name Space")]
        public string NameSpace { get; set; }

        [Column(Name = "Access Mode")]
        public string AccessMode { get; set; }

        [Column(Name = "Phase")]
        public string Phase { get; set; }

        /// <summary>
        /// Capacity is the only numeric column here, declared as a number with two-decimal styling,
        /// so fractional GiB amounts are styled to two decimals.
        /// </summary>
        [Column("Capacity (GiB)", DataType.Number, 0, DefaultStyleIndex.TwoDecimal)]
        public double CapacityGiB { get; set; }

        [Column(Name = "Volume Mode")]
        public string VolumeMode { get; set; }

        [Column(Name = "Volume Name")]
        public string VolumeName { get; set; }

        [Column(Name = "Storage Class Name")]
        public string StorageClassName { get; set; }
    }
}
