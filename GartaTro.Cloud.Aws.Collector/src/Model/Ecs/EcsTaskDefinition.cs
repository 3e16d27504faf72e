/*
 * Describes one ECS task definition, with its family, task-level CPU and memory, network mode,
 * compatibility lists and container definitions.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    public class EcsTaskDefinition
    {
        public string TaskDefinitionArn
        {
            get; set;
        }

        public string Status
        {
            get; set;
        }

        public string Family
        {
            get; set;
        }

        /// <summary>
        /// The task CPU units and memory are strings, while TaskVCpu is a decimal.
        /// </summary>
        public string TaskCpuUnits
        {
            get; set;
        }

        public decimal TaskVCpu
        {
            get; set;
        }

        public string TaskMemoryMb
        {
            get; set;
        }

        public string NetworkMode
        {
            get; set;
        }

        /// <summary>
        /// These two lists and ContainerDefinitions have setters and no initializers, so each stays
        /// null until it is assigned.
        /// </summary>
        public List<string> Compatibilities { get; set; }

        public List<string> RequiresCompatibilities { get; set; }

        public List<EcsTaskDefinitionContainerDefinition> ContainerDefinitions
        {
            get; set;
        }
    }
}
