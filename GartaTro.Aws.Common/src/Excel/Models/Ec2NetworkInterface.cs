/*
 * Describes one row of the "EC2 Network interfaces" worksheet. Each property's Column attribute
 * sets the header text and marks the cell as a string.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("EC2 Network interfaces", false, true)]
    public class Ec2NetworkInterface
    {
        /// <summary>
        /// Name, ID, state and type repeat the leading columns of the instance model, so each
        /// interface row can be tied to its instance.
        /// </summary>
        [Column("EC2 Instance Name", DataType.String)]
        public string Name { get; set; }

        [Column("EC2 Instance ID", DataType.String)]
        public string InstanceId { get; set; }

        [Column(null, DataType.String)]
        public string State { get; set; }

        [Column("Instance Type", DataType.String)]
        public string Type { get; set; }

        /// <summary>
        /// All networking fields are strings, so an interface with no public address leaves
        /// PublicDns and PublicIp null unless they are set.
        /// </summary>
        [Column("Region", DataType.String)]
        public string Region { get; set; }

        [Column("Availability Zone", DataType.String)]
        public string AvailabilityZone { get; set; }

        [Column("VPC ID", DataType.String)]
        public string VpcId { get; set; }

        [Column("Subnet ID", DataType.String)]
        public string SubnetId { get; set; }

        [Column("Public DNS", DataType.String)]
        public string PublicDns { get; set; }

        [Column("Private DNS", DataType.String)]
        public string PrivateDns { get; set; }

        [Column("Public IP", DataType.String)]
        public string PublicIp { get; set; }

        [Column("Private IP", DataType.String)]
        public string PrivateIp { get; set; }
    }
}
