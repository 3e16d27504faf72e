/*
 * Defines one row of the S3 Buckets sheet. It gives a bucket's name, region and object count, its
 * total size and its size per storage class, all in MiB, and its encryption, versioning, website
 * and lifecycle settings.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("S3 Buckets", false, true)]
    public class S3Buckets
    {
        /// <summary>
        /// The property is named Name, but its column title is "Bucket Name".
        /// </summary>
        [Column("Bucket Name")]
        public string Name { get; set; }
        /// <summary>
        /// Region is tagged Column with no title.
        /// </summary>
        [Column]
        public string Region { get; set; }
        /// <summary>
        /// The object count is held as an int under the property name Count.
        /// </summary>
        [Column("Number of Objects", DataType.Number)]
        public int Count { get; set; }
        /// <summary>
        /// Every size column in this sheet is an int in MiB. There is one total plus one column for
        /// each of the seven storage classes listed below.
        /// </summary>
        [Column("Total Size (MiB)", DataType.Number)]
        public int TotalSizeMB { get; set; }
        [Column("Standard Storage Size (MiB)", DataType.Number)]
        public int StandardStorageSizeMB { get; set; }
        [Column("Intelligent Tiering FA Storage Size (MiB)", DataType.Number)]
        public int IntelligentTieringFAStorageMB { get; set; }
        [Column("Standard IA Storage size (MiB)", DataType.Number)]
        public int StandardIAStorageMB { get; set; }
        [Column("One Zone IA Storage Size (MiB)", DataType.Number)]
        public int OneZoneIAStorageMB { get; set; }
        [Column("Glacier Storage Size (MiB)", DataType.Number)]
        public int GlacierStorageMB { get; set; }
        [Column("Glacier Deep Archive Storage Size (MiB)", DataType.Number)]
        public int GlacierDeepArchiveStorageMb { get; set; }
        [Column("Reduced Redundancy Storage size (MiB)", DataType.Number)]
        public int ReducedRedundancyStorageMB { get; set; }
        [Column("Default Encryption Algorithm")]
        public string DefaultEncryptionAlgorithm { get; set; }
        [Column("Versioning Status")]
        public string VersioningStatus { get; set; }
        [Column("Website Type")]
        public string WebsiteType { get; set; }
        /// <summary>
        /// The lifecycle flag is a bool with no DataType argument.
        /// </summary>
        [Column("Is Life Cycle Enabled")]
        public bool IsLifeCycleEnabled{ get; set; }
    }
}
