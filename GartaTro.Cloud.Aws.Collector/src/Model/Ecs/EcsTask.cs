/*
 * Describes one running or pending ECS task. It holds its cluster, its task definition, the
 * container instance and capacity provider behind it, its CPU and memory, its status fields, its
 * attachments and its containers.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    public class EcsTask
    {
        public string TaskArn
        {
            get; set;
        }

        public string TaskPlatformVersion
        {
            get; set;
        }

        public string LaunchType
        {
            get; set;
        }

        public string TaskDefinitionArn
        {
            get; set;
        }

        public string TaskDefinitionName
        {
            get; set;
        }

        public string ClusterArn
        {
            get; set;
        }

        public string ClusterName
        {
            get; set;
        }

        public string ContainerInstanceArn
        {
            get; set;
        }

        public string CapacityProviderName
        {
            get; set;
        }

        public string TaskConnectivityStatus
        {
            get; set;
        }

        public string AvailabilityZone
        {
            get; set;
        }

        /// <summary>
        /// CpuUnits and VCpu are decimals, while MemoryMb below is a string, so no numeric
        /// conversion of memory happens here.
        /// </summary>
        public decimal CpuUnits
        {
            get; set;
        }

        public decimal VCpu
        {
            get; set;
        }

        public string MemoryMb
        {
            get; set;
        }

        /// <summary>
        /// The desired and last status are separate strings, so a task whose two values differ can
        /// be seen from one record.
        /// </summary>
        public string TaskDesiredStatus
        {
            get; set;
        }

        public string TaskLastStatus
        {
            get; set;
        }

        public string HealthStatus
        {
            get; set;
        }

        /// <summary>
        /// Both lists have setters and no initializers, so they stay null until they are assigned.
        /// </summary>
        public List<EcsTaskAttachment> Attachments { get; set; }

        public List<EcsTaskContainer> Containers { get; set; }
    }
}
