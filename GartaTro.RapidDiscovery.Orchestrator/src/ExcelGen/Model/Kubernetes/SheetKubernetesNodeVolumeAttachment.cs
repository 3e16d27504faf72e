/*
 * Plain row model for a worksheet of Kubernetes volume attachments, one object per row, holding
 * text fields, an attached flag, two optional timestamps and an optional integer period. The Sheet
 * attribute supplies the worksheet title and each Column attribute supplies a header. The class
 * has no logic, so every value comes from the code that fills it.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 Node Volume Attachments", false, true)]
    public class SheetKubernetesNodeVolumeAttachment
    {
        [Column(Name = "Volume Attachment Name")]
        public string VolumeAttachmentName { get; set; }

        [Column(Name = "UID")]
        public string UID { get; set; }

        [Column(Name = "Node Name")]
        public string NodeName { get; set; }

        [Column(Name = "Cluster")]
        public string Cluster { get; set; }

        [Column(Name = "Attached")]
        public bool IsAttached { get; set; }

        [Column(Name = "Attacher")]
        public string Attacher { get; set; }

        [Column(Name = "Source")]
        public string Source { get; set; }

        /// <summary>
        /// Both timestamps are nullable, so an attachment with no recorded time can hold null
        /// instead of a default date.
        /// </summary>
        [Column(Name = "Creation Time Stamp")]
        public DateTime? CreationTimeStamp { get; set; }

        [Column(Name = "Deletion Time Stamp")]
        public DateTime? DeletionTimeStamp { get; set; }

        /// <summary>
        /// This column uses the positional form that marks it numeric with integer styling. The
        /// property is nullable, so a missing period can be held as null.
        /// </summary>
        [Column("Deletion Grace Period (sec)", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public int? DeletionGracePeriodSeconds { get; set; }

        [Column(Name = "Device WWN")]
        public string DeviceWwn { get; set; }

        [Column(Name = "FCWWPN 0")]
        public string Fcwwpn0 { get; set; }

        [Column(Name = "FCWWPN 1")]
        public string Fcwwpn1 { get; set; }

        [Column("LUN Address", DataType.Number, 0, DefaultStyleIndex.Integer)]
        public string LunAddress { get; set; }

        [Column(Name = "Portal 0")]
        public string Portal0 { get; set; }

        [Column(Name = "Portal 1")]
        public string Portal1 { get; set; }

        [Column(Name = "Target 0")]
        public string Target0 { get; set; }

        [Column(Name = "Target 1")]
        public string Target1 { get; set; }
    }
}
