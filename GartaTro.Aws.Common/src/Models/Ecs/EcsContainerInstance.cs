/*
 * Flat record of one container instance in an ECS cluster: its EC2 instance id, agent state,
 * registered and available CPU and memory, task counts and capacity provider name.
 */
namespace GartaTro.Aws.Common.Models.Ecs
{
    public class EcsContainerInstance
    {
        public string ContainerInstanceArn { get; set; }
        public string Ec2InstanceId { get; set; }
        public string Status { get; set; }
        public bool AgentConnected { get; set; }
        public string AgentVersion { get; set; }
        public string DockerVersion { get; set; }
        /// <summary>
        /// CPU is held twice, as raw units and as vCPU. The pairs are separate properties, and
        /// nothing here derives one from the other.
        /// </summary>
        public decimal RegisteredCpuUnits { get; set; }
        public decimal RegisteredVCpu { get; set; }
        public decimal AvailableCpuUnits { get; set; }
        public decimal AvailableVCpu { get; set; }
        public decimal RegisteredMemoryMb { get; set; }
        public decimal AvailableMemoryMb { get; set; }
        public int RunningTasksCount { get; set; }
        public int PendingTasksCount { get; set; }
        public string CapacityProviderName { get; set; }
    }
}
