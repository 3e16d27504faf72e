/*
 * Defines one row of the "Unattached Disks" sheet, mixing text columns with three numeric ones for
 * size, IOPS cap and throughput cap.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Azure.Common.Excel.Models
{
    [Sheet("Unattached Disks", false, true)]
    public class UnattachedDisk
    {
        [Column("Disk Name", DataType.String)] public string Name { get; set; }
        [Column("Disk ID", DataType.String)] public string Id { get; set; }
        [Column("Location", DataType.String)] public string Location { get; set; }
        /// <summary>
        /// The units live only in the header text, size in GiB and throughput in MB/s; the values
        /// are written as given, with no conversion in this class.
        /// </summary>
        [Column("Disk Size (GiB)", DataType.Number)] public double Size { get; set; }
        [Column("Disk IOPS Cap", DataType.Number)] public double Iops { get; set; }
        [Column("Disk Throughput Cap (MB/s)", DataType.Number)] public double Throughput { get; set; }
        [Column("SKU", DataType.String)] public string Sku { get; set; }
        [Column("Tier", DataType.String)] public string Tier { get; set; }
        [Column("Disk State", DataType.String)] public string State { get; set; }
        [Column("Encryption Type", DataType.String)] public string EncryptionType { get; set; }
    }
}
