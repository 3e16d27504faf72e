/*
 * Carries one row of the iSCSI disk persistent volume sheet. It starts with the thirteen leading
 * properties shared by all persistent volume row classes in this folder. It then adds the iSCSI
 * details (filesystem type, initiator name, IQN, interface and LUN), all stored as strings,
 * followed by Read Only and Creation Time.
 */
using GartaTro.ExcelGeneration.Attributes;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 PV - iSCSI Disk")]
    public class SheetKubernetesIscsiDiskPersistentVolume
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
        /// This numeric column is set through the positional Column form with the NUMBERFORMAT2
        /// style. An unset capacity is 0, not blank.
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
        /// The property is named FsType, while its column label reads Filesystem Type. That is the
        /// same label the Cinder row gives its FilesystemType property.
        /// </summary>
        [Column(Name = "Filesystem Type")]
        public string FsType { get; set; }

        [Column(Name = "Initiator Name")]
        public string InitiatorName { get; set; }

        [Column(Name = "IQN")]
        public string Iqn { get; set; }

        [Column(Name = "iSCSI Interface")]
        public string IscsiInterface { get; set; }

        /// <summary>
        /// LUN is a string rather than a number, so it gets no numeric data type or style the way
        /// capacity does.
        /// </summary>
        [Column(Name = "LUN")]
        public string Lun { get; set; }

        [Column(Name = "Read Only")]
        public string ReadOnly { get; set; }

        [Column(Name = "Creation Time")]
        public DateTime? CreationTime { get; set; }
    }
}
