/*
 * Describes one ECS task. It links the task to its cluster, task definition, container instance
 * and capacity provider by name and ARN, and records its resources, statuses, attachments and
 * containers.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models.Ecs
{
    public class EcsTask
    {
        public string TaskArn { get; set; }
        public string TaskPlatformVersion { get; set; }
        public string LaunchType { get; set; }
        public string TaskDefinitionArn { get; set; }
        public string TaskDefinitionName { get; set; }
        public string ClusterArn { get; set; }
        public string ClusterName { get; set; }
        public string ContainerInstanceArn { get; set; }
        public string CapacityProviderName { get; set; }
        public string TaskConnectivityStatus { get; set; }
        public string AvailabilityZone { get; set; }
        public decimal CpuUnits { get; set; }
        public decimal VCpu { get; set; }
        /// <summary>
        /// Memory is a string while CPU is held as decimals, so callers must parse it before doing
        /// arithmetic.
        /// </summary>
        public string MemoryMb { get; set; }
        public string TaskDesiredStatus { get; set; }
        public string TaskLastStatus { get; set; }
        public string HealthStatus { get; set; }
        /// <summary>
        /// Neither this list nor Containers has an initializer, so both stay null until assigned.
        /// </summary>
        public List<EcsTaskAttachment> Attachments { get; set; }
        public List<EcsTaskContainer> Containers { get; set; }
    }
}
