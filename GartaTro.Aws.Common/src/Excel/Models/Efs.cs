/*
 * Maps one EFS file system to a row of the "EFS" sheet. Its storage sizes are doubles in MiB, not
 * decimals as in the ECS models.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("EFS", false, true)]
    public class Efs
    {
        /// <summary>
        /// These three columns pass null instead of a header string, and ExcelGeneration decides
        /// how the Column attribute treats that null.
        /// </summary>
        [Column(null, DataType.Text)]
        public string Name { get; set; }

        [Column(null, DataType.Text)]
        public string Region { get; set; }

        [Column(null, DataType.Text)]
        public string ARN { get; set; }

        [Column("Performance Mode", DataType.Text)]
        public string PerformanceMode { get; set; }

        [Column("Throughput Mode", DataType.Text)]
        public string ThroughputMode { get; set; }

        [Column("Standard Size (MiB)", DataType.Number)]
        public double StandardSizeMB { get; set; }

        [Column("Infrequent Access Size (MiB)", DataType.Number)]
        public double InfrequentAccessSizeMB { get; set; }

        [Column("Total Size (MiB)", DataType.Number)]
        public double TotalSizeMB { get; set; }
    }
}
