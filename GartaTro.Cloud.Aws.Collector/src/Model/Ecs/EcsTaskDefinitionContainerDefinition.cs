/*
 * Holds one container definition from a task definition: its name, image, CPU and memory amounts
 * as decimals, its port mapping and protocol, and whether it is marked essential.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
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
