/*
 * Describes one row of the "ECS Containers" worksheet, one row per container. The containing
 * task's ARN, platform version, launch type and zone are repeated on each row, so containers of
 * the same task share those values. Each property's Column attribute sets the header and whether
 * the cell is text or a number.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("ECS Containers", false, true)]
    public class EcsContainer
    {
        [Column("Task ARN", DataType.String)]
        public string TaskArn { get; set; }

        [Column("Task Platform Version", DataType.String)]
        public string TaskPlatformVersion { get; set; }

        [Column("Task Launch Type", DataType.String)]
        public string LaunchType { get; set; }

        [Column("Availability Zone", DataType.String)]
        public string AvailabilityZone { get; set; }

        [Column("Container ARN", DataType.String)]
        public string ContainerArn { get; set; }

        [Column("Container Name", DataType.String)]
        public string ContainerName { get; set; }

        [Column("Container Image", DataType.String)]
        public string ContainerImage { get; set; }

        /// <summary>
        /// CPU units are an int, while vCPU below is a decimal so fractions fit. Under ECS's rule
        /// of 1024 units per vCPU, 256 units would equal 0.25.
        /// </summary>
        [Column("CPU Units", DataType.Number)]
        public int CpuUnits { get; set; }

        [Column("vCPU", DataType.Number)]
        public decimal vCPU { get; set; }
        
        /// <summary>
        /// Both memory figures are strings rather than ints, so a container without a limit or
        /// reservation can leave them null instead of 0.
        /// </summary>
        [Column("Memory (MiB)", DataType.String)]
        public string MemoryMb { get; set; }

        [Column("Memory Reservation (MiB)", DataType.String)]
        public string MemoryReservationMb { get; set; }

        [Column("GPU ID", DataType.String)]
        public string GpuId { get; set; }

        [Column("Subnet ID", DataType.String)]
        public string SubnetId { get; set; }

        [Column("Network Interface ID", DataType.String)]
        public string NetworkInterfaceId { get; set; }

        [Column("Private DNS Name", DataType.String)]
        public string PrivateDnsName { get; set; }
        
        [Column("Private IP", DataType.String)]
        public string PrivateIp { get; set; }

        [Column("Container Last Status", DataType.String)]
        public string ContainerLastStatus { get; set; }

        [Column("Container Health Status", DataType.String)]
        public string ContainerHealthStatus { get; set; }
    }
}
