/*
 * Models one row of the "ECS Tasks" sheet as a flat record that mixes task identity, placement,
 * networking and status fields. Cluster, container instance and task definition appear as ARNs or
 * names that match columns on the other ECS sheets, so rows can be cross-referenced by those
 * values.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("ECS Tasks", false, true)]
    public class EcsTask
    {
        [Column("Task ARN", DataType.Text)]
        public string TaskArn { get; set; }

        [Column("Task Platform Version", DataType.Text)]
        public string TaskPlatformVersion { get; set; }

        [Column("Launch Type", DataType.Text)]
        public string LaunchType { get; set; }

        [Column("Task Definition ARN", DataType.Text)]
        public string TaskDefinitionArn { get; set; }

        [Column("Task Definition Name", DataType.Text)]
        public string TaskDefinitionName { get; set; }

        /// <summary>
        /// Both the cluster ARN and the cluster name are stored, and this class does not derive one
        /// from the other.
        /// </summary>
        [Column("Cluster ARN", DataType.Text)]
        public string ClusterArn { get; set; }

        [Column("Cluster Name", DataType.Text)]
        public string ClusterName { get; set; }

        [Column("Container Instance ARN", DataType.Text)]
        public string ContainerInstanceArn { get; set; }

        [Column("Capacity Provider Name", DataType.Text)]
        public string CapacityProviderName { get; set; }

        [Column("Task Connectivity Status", DataType.Text)]
        public string TaskConnectivityStatus { get; set; }

        [Column("Availability Zone", DataType.Text)]
        public string AvailabilityZone { get; set; }

        [Column("CPU Units", DataType.Number)]
        public decimal CpuUnits { get; set; }

        /// <summary>
        /// VCpu sits beside CpuUnits with no conversion here. A 256-unit task reads 0.25 vCPU only
        /// if the filling code divides by 1024.
        /// </summary>
        [Column("vCPU", DataType.Number)]
        public decimal VCpu { get; set; }

        /// <summary>
        /// Unlike the CPU columns, memory is a string with the Text type, so the cell gets whatever
        /// text is assigned.
        /// </summary>
        [Column("Memory (MiB)", DataType.Text)]
        public string MemoryMb { get; set; }

        [Column("Subnet Id", DataType.Text)]
        public string SubnetId { get; set; }

        [Column("Network Interface Id", DataType.Text)]
        public string NetworkInterfaceId { get; set; }

        [Column("Private DNS Name", DataType.Text)]
        public string PrivateDnsName { get; set; }

        [Column("Private IP", DataType.Text)]
        public string PrivateIp { get; set; }

        [Column("Task Desired Status", DataType.Text)]
        public string TaskDesiredStatus { get; set; }

        [Column("Task Last Status", DataType.Text)]
        public string TaskLastStatus { get; set; }

        [Column("Health Status", DataType.Text)]
        public string HealthStatus { get; set; }
    }
}
