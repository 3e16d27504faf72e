/*
 * Describes one row of the "ECS Task Definitions" sheet, with task-level and container-level
 * fields in the same row. A row holds one container name and one port pair. A definition with
 * several containers or port mappings therefore needs more than one row to show them all.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("ECS Task Definitions", false, true)]
    public class EcsTaskDefinition
    {
        [Column("Task Definition ARN", DataType.Text)]
        public string TaskDefinitionArn { get; set; }

        [Column("Status", DataType.Text)]
        public string Status { get; set; }

        [Column("Family", DataType.Text)]
        public string Family { get; set; }

        /// <summary>
        /// Task CPU and memory are strings marked Text, while the container CPU and memory below
        /// are decimals marked Number. The two levels therefore reach the sheet with different
        /// DataType values.
        /// </summary>
        [Column("Task CPU Units", DataType.Text)]
        public string TaskCpuUnits { get; set; }

        [Column("Task vCPU", DataType.Number)]
        public decimal TaskVCpu { get; set; }

        [Column("Task Memory (MiB)", DataType.Text)]
        public string TaskMemoryMb { get; set; }

        [Column("Network Mode", DataType.Text)]
        public string NetworkMode { get; set; }

        [Column("Compatibilities", DataType.Text)]
        public string Compatibilities { get; set; }

        [Column("Required Compatibilities", DataType.Text)]
        public string RequiredCompatibilities { get; set; }

        [Column("Container Name", DataType.Text)]
        public string ContainerName { get; set; }

        [Column("Container Image", DataType.Text)]
        public string ContainerImage { get; set; }

        [Column("Container CPU Units", DataType.Number)]
        public decimal ContainerCpuUnits { get; set; }

        [Column("Container vCPU", DataType.Number)]
        public decimal ContainerVCPU { get; set; }

        [Column("Container Memory (MiB)", DataType.Number)]
        public decimal ContainerMemoryMb { get; set; }

        [Column("Container Memory Reservation (MiB)", DataType.Number)]
        public decimal ContainerMemoryReservationMb { get; set; }

        /// <summary>
        /// Ports are ints, so a mapping without a host port leaves HostPort at 0 unless the caller
        /// sets it.
        /// </summary>
        [Column("Container Port", DataType.Number)]
        public int ContainerPort { get; set; }

        [Column("Host Port", DataType.Number)]
        public int HostPort { get; set; }

        [Column("Container Port Protocol", DataType.Text)]
        public string ContainerPortProtocol { get; set; }

        [Column("Container Essential", DataType.Text)]
        public bool ContainerEssential { get; set; }
    }
}
