/*
 * Defines one row of the "EKS Clusters" sheet. All ten properties are strings with the Text type,
 * so no column on this sheet uses the Number type.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("EKS Clusters", false, true)]
    public class EksCluster
    {
        [Column("Cluster Name", DataType.Text)]
        public string ClusterName { get; set; }

        [Column("Cluster ARN", DataType.Text)]
        public string ClusterArn { get; set; }

        [Column("Version", DataType.Text)]
        public string Version { get; set; }

        [Column("Platform Version", DataType.Text)]
        public string PlatformVersion { get; set; }

        [Column("Status", DataType.Text)]
        public string Status { get; set; }

        [Column("VCP ID", DataType.Text)]
        public string VcpId { get; set; }

        /// <summary>
        /// The endpoint access values are strings, not bools, so each cell holds whatever text the
        /// filling code assigns.
        /// </summary>
        [Column("Endpoint Public Access", DataType.Text)]
        public string EndpointPublicAccess { get; set; }

        [Column("Endpoint Private Access", DataType.Text)]
        public string EndpointPrivateAccess { get; set; }

        [Column("Service IP CIDR", DataType.Text)]
        public string ServiceIpCidr { get; set; }

        [Column("Role ARN", DataType.Text)]
        public string RoleArn { get; set; }
    }
}
