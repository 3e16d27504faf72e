/*
 * Row model for a worksheet of Kubernetes volume snapshot contents. Each object holds the
 * content's identity and cluster, the snapshot it refers to with that snapshot's namespace, the
 * snapshot class and driver, and its size, readiness, deletion and handle details. Column
 * attributes give the headers and the Sheet attribute gives the title, and the class contains no
 * logic.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 Volume Snapshots Content", false, true)]
    public class SheetKubernetesVolumeSnapshotsContent
    {
        [Column(Name = "Volume Snapshot Content Name")]
        public string VolumeSnapshotContentName { get; set; }

        [Column(Name = "UID")]
        public string Uid { get; set; }

        [Column(Name = "Cluster")]
        public string Cluster { get; set; }

        [Column(Name = "Ref. Volume Snapshot Name")]
        public string RefVolumeSnapshotName { get; set; }

        [Column(Name = "Ref. Volume Snapshot Name Space")]
        public string RefVolumeSnapshotNameSpace { get; set; }

        [Column(Name = "Volume Snapshot Class Name")]
        public string VolumeSnapshotClassName { get; set; }

        [Column(Name = "Driver")]
        public string Driver { get; set; }

        [Column(Name = "Volume Snapshot Content Source")]
        public string VolumeSnapshotContentSource { get; set; }

        /// <summary>
        /// Restore size is declared numeric with two-decimal styling, the same style index as the
        /// capacity column on the claims sheet, so both GiB sizes are formatted alike.
        /// </summary>
        [Column("Restore Size (GiB)", DataType.Number, 0, DefaultStyleIndex.TwoDecimal)]
        public double RestoreSizeGiB { get; set; }

        [Column(Name = "Ready to use")]
        public bool ReadyToUse { get; set; }

        [Column(Name = "Deletion Policy")]
        public string DeletionPolicy { get; set; }

        /// <summary>
        /// Unlike the volume attachment sheet, this grace period is a non-nullable int, so an
        /// absent value holds 0.
        /// </summary>
        [Column("Deletion Grace Period (Sec)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int DeletionGracePeriodSeconds { get; set; }

        [Column(Name = "Snapshot Handle")]
        public string SnapshotHandle { get; set; }

        [Column(Name = "Creation Times")]
        public DateTime? CreationTime { get; set; }
    }
}
