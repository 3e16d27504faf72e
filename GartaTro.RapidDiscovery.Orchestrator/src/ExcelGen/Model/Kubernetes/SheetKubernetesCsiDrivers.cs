/*
 * Row shape for a worksheet listing CSI drivers, one object per driver, with auto-properties only
 * and Column attributes naming each header.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 CSI Drivers")]
    public class SheetKubernetesCsiDrivers
    {
        [Column(Name = "CSI Driver name")]
        public String CsiDriverName { get; set; }

        [Column(Name = "CSI Driver UID")]
        public String Uid { get; set; }


        [Column(Name = "Cluster")]
        public String Cluster { get; set; }

        /// <summary>
        /// Kept as bool, unlike the string ReadOnly columns of the volume sheets, so an unset value
        /// reads as false.
        /// </summary>
        [Column(Name = "Attach Required")]
        public bool AttachRequired { get; set; }

        [Column(Name = "FS Group Policy")]
        public String FSGroupPolicy { get; set; }

        [Column(Name = "Volume Lifecycle Modes")]
        public String VolumeLifecycleModes { get; set; }

        [Column(Name = "Storage Capacity")]
        public bool StorageCapacity { get; set; }

        /// <summary>
        /// Sets only Name, so unlike the persistent-volume sheets no Number data type or style
        /// index is passed; an unset value reads as 0.
        /// </summary>
        [Column(Name = "Capacity (GiB)")]
        public double CapacityGiB { get; set; }

        [Column(Name = "Max Volume Size (GiB)")]
        public double MaxVolumeSizeGiB { get; set; }

        [Column(Name = "Storage Class Name")]
        public String StorageClassName { get; set; }

    }
}
