/*
 * Holds the ECS task definition model and the small nested types that the service, task and task
 * definition models refer to: capacity provider strategy items, task attachments, task containers
 * with their network interfaces, and container definitions. None of the list properties here has
 * an initializer, so each stays null until assigned.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models.Ecs
{
    public class EcsTaskDefinition
    {
        public string TaskDefinitionArn { get; set; }
        public string Status { get; set; }
        public string Family { get; set; }
        /// <summary>
        /// Task-level CPU units and memory are strings while TaskVCpu is a decimal; the container
        /// definitions below hold the same quantities as decimals.
        /// </summary>
        public string TaskCpuUnits { get; set; }
        public decimal TaskVCpu { get; set; }
        public string TaskMemoryMb { get; set; }
        public string NetworkMode { get; set; }
        /// <summary>
        /// Compatibilities and RequiresCompatibilities are separate lists; nothing here checks one
        /// against the other.
        /// </summary>
        public List<string> Compatibilities { get; set; }
        public List<string> RequiresCompatibilities { get; set; }
        public List<EcsTaskDefinitionContainerDefinition> ContainerDefinitions { get; set; }
    }

    public class EcsServiceCapacityProviderStrategyItem
    {
        public int Base { get; set; }
        public string CapacityProvider { get; set; }
        public int Weight { get; set; }
    }

    public class EcsTaskAttachment
    {
        /// <summary>
        /// A list of pairs rather than a dictionary, so it keeps its order and allows repeated
        /// keys; a lookup by key must scan the whole list.
        /// </summary>
        public List<KeyValuePair<string, string>> Details { get; set; }

        public string Id { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
    }

    public class EcsTaskContainer
    {
        public string ContainerArn { get; set; }
        public string Cpu { get; set; }
        /// <summary>
        /// A non-nullable int, so an unset value reads as 0, the same as a zero exit.
        /// </summary>
        public int ExitCode { get; set; }
        public List<string> GpuIds { get; set; }
        public string HealthStatus { get; set; }
        public string Image { get; set; }
        public string ImageDigest { get; set; }
        public string LastStatus { get; set; }
        public string Memory { get; set; }
        public string MemoryReservation { get; set; }
        public string Name { get; set; }
        public string Reason { get; set; }
        public string RuntimeId { get; set; }
        public string TaskArn { get; set; }
        public List<EcsTaskContainerNetworkInterface> NetworkInterfaces { get; set; }
    }

    public class EcsTaskContainerNetworkInterface
    {
        public string AttachmentId { get; set; }
        public string Ipv6Address { get; set; }
        public string PriviateIpv4Address { get; set; }
    }

    /// <summary>
    /// Unlike EcsTaskContainer, whose Cpu and Memory are strings, these quantities are decimals.
    /// The ports are ints that read 0 when unset.
    /// </summary>
    public class EcsTaskDefinitionContainerDefinition
    {
        public string ContainerName { get; set; }
        public string ContainerImage { get; set; }
        public decimal ContainerCpuUnits { get; set; }
        public decimal ContainerVCpu { get; set; }
        public decimal ContainerMemoryMb { get; set; }
        public decimal ContainerMemoryReservationMb { get; set; }
        public int ContainerPort { get; set; }
        public int HostPort { get; set; }
        public string ContainerPortProtocol { get; set; }
        public bool ContainerEssential { get; set; }
    }
}
