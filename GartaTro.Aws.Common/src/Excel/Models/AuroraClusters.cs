/*
 * Row shape for the Aurora DB clusters worksheet. The class attribute names the sheet and each
 * property becomes one column under the heading given in its attribute, with one instance
 * identifier string per row.
 */
using GartaTro.ExcelGeneration.Attributes;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("Aurora DB Clusters")]
    public class AuroraClusters
    {
        [Column("Cluster Identifier")]
        public string ClusterIdentifier { get; set; }

        [Column("Cluster ARN")]
        public string ARN { get; set; }

        [Column("Status")]
        public string Status { get; set; }

        [Column("Engine")]
        public string Engine { get; set; }

        [Column("Cluster Region")]
        public string Region { get; set; }

        [Column("Instance Identifier")]
        public string InstanceIdentifier { get; set; }
    }
}
