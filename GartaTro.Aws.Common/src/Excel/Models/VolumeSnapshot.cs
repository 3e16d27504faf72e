/*
 * Defines one row of the Volumes Snapshots sheet. It links a volume's id and capacity to one of
 * its snapshots.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("Volumes Snapshots", false, true)]
    public class VolumeSnapshot
    {
        [Column("Volume ID")]
        public string VolumeId { get; set; }
        
        [Column("Volume Capacity (MiB)", DataType.Number)]
        public int CapacityMb { get; set; }

        [Column("Snapshot ID")]
        public string SnapshotId { get; set; }

        /// <summary>
        /// The start time and state of the snapshot are stored as plain strings.
        /// </summary>
        [Column("Snapshot Start Time")]
        public string StartTime { get; set; }

        [Column("Snapshot State")]
        public string State { get; set; }
    }
}
