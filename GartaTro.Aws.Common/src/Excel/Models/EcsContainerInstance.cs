/*
 * Describes one row of an "ECS Container Instances" worksheet as a plain class of settable
 * properties with no logic. Each property's Column attribute gives the header text and a DataType
 * value, and the ExcelGeneration library reads both. Whatever code builds these rows has to set
 * every value itself, because unset strings stay null and unset numbers stay 0, the same as a real
 * zero.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("ECS Container Instances", false, true)]
    public class EcsContainerInstance
    {
        [Column("Container Instance ARN", DataType.Text)]
        public string ContainerInstanceArn { get; set; }

        [Column("EC2 Instance Id", DataType.Text)]
        public string Ec2InstanceId { get; set; }

        [Column("Status", DataType.Text)]
        public string Status { get; set; }

        [Column("Agent Connected", DataType.Text)]
        public bool AgentConnected { get; set; }

        [Column("Agent Version", DataType.Text)]
        public string AgentVersion { get; set; }

        [Column("Docker Version", DataType.Text)]
        public string DockerVersion { get; set; }

        /// <summary>
        /// The class does not link CPU units and vCPU, so the caller must set both. Under the ECS
        /// convention of 1024 units per vCPU, 2048 registered units would pair with 2 vCPU.
        /// </summary>
        [Column("Registered CPU Units", DataType.Number)]
        public decimal RegisteredCpuUnits { get; set; }

        [Column("Registered vCPU", DataType.Number)]
        public decimal RegisteredVCpu { get; set; }

        [Column("Available CPU Units", DataType.Number)]
        public decimal AvailableCpuUnits { get; set; }

        [Column("Available vCPU", DataType.Number)]
        public decimal AvailableVCpu { get; set; }

        [Column("Registered Memory (MiB)", DataType.Number)]
        public decimal RegisteredMemoryMb { get; set; }

        [Column("Available Memory (MiB)", DataType.Number)]
        public decimal AvailableMemoryMb { get; set; }

        [Column("Running Tasks Count", DataType.Number)]
        public int RunningTasksCount { get; set; }

        [Column("Pending Tasks Count", DataType.Number)]
        public int PendingTasksCount { get; set; }

        [Column("Capacity Provider Name", DataType.Text)]
        public string CapacityProviderName { get; set; }
    }
}
