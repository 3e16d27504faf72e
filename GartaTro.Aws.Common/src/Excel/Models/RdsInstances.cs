/*
 * Defines one row of the RDS Instances sheet. It covers an instance's identity, engine, storage
 * limits, location, class, encryption and backup retention. Only the two storage sizes and the
 * retention period are tagged DataType.Number.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("RDS Instances", false, true)]
    public class RdsInstances
    {
        [Column("Instance Identifier")]
        public string InstanceIdentifier { get; set; }
        [Column("Instance ARN")]
        public string ARN { get; set; }
        [Column("Engine")]
        public string Engine { get; set; }
        /// <summary>
        /// Allocated and maximum allocated storage are doubles in GiB.
        /// </summary>
        [Column("Allocated Storage (GiB)", DataType.Number)]
        public double AllocatedStorageGB { get; set; }
        [Column("Max Allocated Storage (GiB)", DataType.Number)]
        public double MaxAllocatedStorageGB { get; set; }
        [Column("Region")]
        public string Region { get; set; }
        [Column("Availability Zone")]
        public string AvailabilityZone { get; set; }
        [Column("Instance Class")]
        public string InstanceClass { get; set; }
        [Column("Storage Encrypted")]
        public bool StorageEncrypted { get; set; }
        /// <summary>
        /// The retention period is a whole number of days held as an int.
        /// </summary>
        [Column("Backup Retention Period In Days", DataType.Number)]
        public int BackupRetentionPeriodInDays { get; set; }
    }
}
