/*
 * Defines one row of the "Windows Logical Disks" worksheet: a logical disk on a host with its size
 * and free space in GiB.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    [Sheet("Windows Logical Disks", splitSheets: false)]
    public class SheetWindowsLogicalDisks
    {
        [Column]
        public string HostName { get; set; }
        [Column("Operating System")]
        public string OperatingSystem { get; set; }
        [Column("Logical Disk Name")]
        public string LogicalDiskName { get; set; }
        [Column("Device ID")]
        public string DeviceID { get; set; }
        /// <summary>
        /// Both sizes are non-nullable doubles in GiB, so a disk of 465.76 GiB is set as 465.76,
        /// and an unset size appears as 0.
        /// </summary>
        [Column("Size GiB", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public double SizeGB { get; set; }
        [Column("Free GiB", DataType.Number, format: DefaultStyleIndex.TwoDecimalsFormat)]
        public double FreeGB { get; set; }
    }
}
