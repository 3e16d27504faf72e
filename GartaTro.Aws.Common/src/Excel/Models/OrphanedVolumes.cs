/*
 * Defines one row of the Orphaned EBS Volumes sheet. It describes a volume's id, boot flag,
 * capacity, peak IOPS, source snapshot, type, location and encryption.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("Orphaned EBS Volumes", false, true)]
    public class OrphanedVolumes
    {
        [Column("VolumeId")]
        public string VolumeId { get; set; }
        /// <summary>
        /// Boolean columns such as this and Encrypted carry no DataType argument.
        /// </summary>
        [Column("IsBoot")]
        public bool IsBoot { get; set; }
        /// <summary>
        /// Capacity is a double in MiB, whereas VolumeSnapshot keeps volume capacity as an int.
        /// </summary>
        [Column("Capacity (MiB)", DataType.Number)]
        public double CapacityMB { get; set; }
        [Column("PeakSupportedIOPS", DataType.Number)]
        public double PeakSupportedIOPS { get; set; }
        [Column("Created from Snapshot Id")]
        public string CreatedFromSnapShotID { get; set; }
        [Column]
        public string VolumeType { get; set; }
        [Column]
        public string Region { get; set; }
        [Column]
        public string VolumeAvailabilityZone { get; set; }
        [Column("Encrypted")]
        public bool Encrypted { get; set; }
    }
}
