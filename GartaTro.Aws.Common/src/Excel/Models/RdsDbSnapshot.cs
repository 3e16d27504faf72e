/*
 * Defines one row of the RDS Snapshots sheet. It pairs the source instance's id, engine, storage
 * size and region with the snapshot's id, time, status, type, storage type and encryption flag.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("RDS Snapshots", false, true)]
    public class RdsDbSnapshot
    {
        [Column("RDS Instance ID")]
        public string RdsInstanceId { get; set; }

        [Column("Engine")]
        public string Engine { get; set; }

        /// <summary>
        /// Allocated storage here is an int in GiB, while RdsInstances keeps the same measure as a
        /// double.
        /// </summary>
        [Column("Allocated Storage (GiB)", DataType.Number)]
        public int AllocatedStorageGb { get; set; }

        [Column("Region")]
        public string Region { get; set; }

        [Column("Snapshot ID")]
        public string SnapshotId { get; set; }

        /// <summary>
        /// The creation time is held as text, not as a DateTime.
        /// </summary>
        [Column("Snapshot Created Time")]
        public string CreatedTime { get; set; }

        [Column("Snapshot Status")]
        public string Status { get; set; }

        [Column("Snapshot Type")]
        public string SnapshotType { get; set; }

        [Column("Storage Type")]
        public string StorageType { get; set; }

        [Column("Encrypted?")]
        public bool Encrypted { get; set; }
    }
}
