/*
 * Models one EKS add-on as a row of the "EKS Add-ons" sheet, where every property is a string with
 * the Text type. ClusterName is the value this sheet shares with the EKS Clusters sheet.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("EKS Add-ons", false, true)]
    public class EksAddon
    {
        [Column("Add-on Name", DataType.Text)]
        public string AddonName { get; set; }

        [Column("Add-on ARN", DataType.Text)]
        public string AddonArn { get; set; }

        [Column("Cluster Name", DataType.Text)]
        public string ClusterName { get; set; }

        [Column("Version", DataType.Text)]
        public string Version { get; set; }

        [Column("Status", DataType.Text)]
        public string Status { get; set; }

        [Column("Health", DataType.Text)]
        public string Health { get; set; }
    }
}
