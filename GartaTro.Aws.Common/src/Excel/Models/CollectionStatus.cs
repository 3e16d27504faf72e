/*
 * Row shape for the collection status worksheet: one row per zone, with a status string for each
 * of five services.
 */
using GartaTro.ExcelGeneration.Attributes;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("Collection Status")]
    public class CollectionStatus
    {
        [Column("Availability Zone")]
        public string Zone { get; set; }

        /// <summary>
        /// These bare Column markers pass no heading text, unlike those on Zone and S3Glacier.
        /// </summary>
        [Column]
        public string EC2 { get; set; }

        [Column]
        public string S3 { get; set; }

        [Column("S3 Glacier")]
        public string S3Glacier { get; set; }

        [Column]
        public string EFS { get; set; }

        [Column]
        public string RDS { get; set; }
    }
}
