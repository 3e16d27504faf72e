/*
 * Describes one container instance registered to an ECS cluster. It records the EC2 instance id
 * behind it, its agent state, its registered and available CPU and memory, and its task counts.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    public class EcsContainerInstance
    {
        public string ContainerInstanceArn
        {
            get; set;
        }

        public string Ec2InstanceId
        {
            get; set;
        }

        public string Status
        {
            get; set;
        }

        public bool AgentConnected
        {
            get; set;
        }

        public string AgentVersion
        {
            get; set;
        }

        public string DockerVersion
        {
            get; set;
        }

        /// <summary>
        /// CPU is kept both as CPU units and as vCPU, each in a registered and an available form.
        /// The values are decimals, so fractional amounts are held exactly.
        /// </summary>
        public decimal RegisteredCpuUnits
        {
            get; set;
        }

        public decimal RegisteredVCpu
        {
            get; set;
        }

        public decimal AvailableCpuUnits
        {
            get; set;
        }

        public decimal AvailableVCpu
        {
            get; set;
        }

        public decimal RegisteredMemoryMb
        {
            get; set;
        }

        public decimal AvailableMemoryMb
        {
            get; set;
        }

        public int RunningTasksCount
        {
            get; set;
        }

        public int PendingTasksCount
        {
            get; set;
        }

        public string CapacityProviderName
        {
            get; set;
        }

        /// <summary>
        /// This explicit parameterless constructor does nothing beyond default initialization.
        /// </summary>
        public EcsContainerInstance()
        {
        }
    }
}
