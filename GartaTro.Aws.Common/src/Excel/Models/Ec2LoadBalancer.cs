/*
 * Describes one row of the "EC2 Load Balancers" worksheet, pairing an instance's identity columns
 * with details of a load balancer it is attached to. Each property's Column attribute sets the
 * header and the cell type.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("EC2 Load Balancers", false, true)]
    public class Ec2LoadBalancer
    {
        [Column("EC2 Instance Name", DataType.String)]
        public string Name { get; set; }

        [Column("EC2 Instance ID", DataType.String)]
        public string InstanceId { get; set; }

        [Column("Region", DataType.String)]
        public string Region { get; set; }

        [Column(null, DataType.String)]
        public string State { get; set; }

        [Column("Instance Type", DataType.String)]
        public string Type { get; set; }

        [Column("Load Balancer Version", DataType.String)]
        public string LoadBalancerVersion { get; set; }

        [Column("Load Balancer Name", DataType.String)]
        public string LoadBalancerName { get; set; }

        [Column("Load Balancer Arn", DataType.String)]
        public string LoadBalancerArn { get; set; }

        /// <summary>
        /// Kept separate from the instance's Region above, so the load balancer's region gets its
        /// own column.
        /// </summary>
        [Column("Load Balancer Region", DataType.String)]
        public string LoadBalancertRegion { get; set; }

        [Column("Load Balancer Type", DataType.String)]
        public string LoadBalancerType { get; set; }

        /// <summary>
        /// This is a single string, so several target group names have to be combined into one
        /// value before being stored here.
        /// </summary>
        [Column("Target Group Names", DataType.String)]
        public string LoadBalancerGroupNames { get; set; }
    }
}
