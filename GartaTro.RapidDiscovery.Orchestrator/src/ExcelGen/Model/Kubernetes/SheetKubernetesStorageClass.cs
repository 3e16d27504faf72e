/*
 * Row model for a worksheet of Kubernetes storage classes, one object per row with identity,
 * cluster, filesystem type, array ID, provisioner and policy settings. Headers come from the
 * Column attributes, and the class holds values only.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 Storage Classes", false, true)]
    public class SheetKubernetesStorageClass
    {
        [Column(Name = "Storage Class Name")]
        public string StorageClassName { get; set; }

        [Column(Name = "UID")]
        public string Uid { get; set; }

        [Column(Name = "Cluster")]
        public string Cluster { get; set; }

        [Column(Name = "Filesystem Type")]
        public string FilesystemType { get; set; }

        [Column(Name = "Array ID")]
        public string ArrayId { get; set; }

        [Column(Name = "Provisioner")]
        public string Provisioner { get; set; }

        /// <summary>
        /// Allow Volume Expansion is a plain bool, so an unset value holds false rather than null.
        /// </summary>
        [Column(Name = "Allow Volume Expansion")]
        public bool AllowVolumeExpansion { get; set; }

        [Column(Name = "Reclaim Policy")]
        public string ReclaimPolicy { get; set; }

        [Column(Name = "Volume Binding Mode")]
        public string VolumeBindingMode { get; set; }

        /// <summary>
        /// The creation timestamp is nullable, so a missing time can stay null.
        /// </summary>
        [Column(Name = "Creation Timestamp")]
        public DateTime? CreationTimestamp { get; set; }
    }
}
