/*
 * Describes one row of the "EC2 Instances" worksheet. Each public property carries a Column
 * attribute that gives its header text and marks the cell as a string or a number, and the
 * class-level Sheet attribute names the sheet. The first four properties (name, ID, state and
 * type) also open the load balancer, network interface and volume models, so rows on those sheets
 * can be matched back to an instance.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("EC2 Instances", false, true)]
    public class Ec2Instance
    {
        [Column("EC2 Instance Name", DataType.String)]
        public string Name { get; set; }

        [Column("EC2 Instance ID", DataType.String)]
        public string InstanceId { get; set; }

        [Column(null, DataType.String)]
        public string State { get; set; }

        [Column("Instance Type", DataType.String)]
        public string Type { get; set; }

        [Column("CPU Cores", DataType.Number)]
        public int CpuCores { get; set; }

        [Column("Threads per CPUCore", DataType.Number)]
        public int ThreadsPerCpuCore { get; set; }

        [Column("Memory (MiB)", DataType.Number)]
        public int MemoryInMb { get; set; }

        /// <summary>
        /// Unlike the int memory and CPU figures above, this size is a string tagged
        /// DataType.String, so it is not declared as a number column.
        /// </summary>
        [Column("Disk Used Capacity (MiB)", DataType.String)]
        public string DiskUsedInMb { get; set; }

        [Column("AMI ID", DataType.String)]
        public string ImageId { get; set; }

        [Column("Tenancy", DataType.String)]
        public string Tenancy { get; set; }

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

        [Column("Autoscaling GroupName", DataType.String)]
        public string AutoscalingGroupName { get; set; }

        [Column("Autoscaling GroupArn", DataType.String)]
        public string AutoscalingGroupArn { get; set; }

        /// <summary>
        /// These three are ints, so for an instance outside any Auto Scaling group they stay at 0
        /// unless set, while the group name and ARN strings above stay null.
        /// </summary>
        [Column("Autoscaling GroupMin", DataType.Number)]
        public int AutoscalingGroupMin { get; set; }

        [Column("Autoscaling GroupMax", DataType.Number)]
        public int AutoscalingGroupMax { get; set; }

        [Column("Autoscaling GroupDesired", DataType.Number)]
        public int AutoscalingGroupDesired { get; set; }
    }
}
