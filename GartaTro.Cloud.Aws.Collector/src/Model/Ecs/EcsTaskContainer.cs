/*
 * Describes one container inside an ECS task, with its image, resources, status, exit code and
 * network interfaces.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    public class EcsTaskContainer
    {
        public string ContainerArn
        {
            get; set;
        }

        /// <summary>
        /// Cpu, Memory and MemoryReservation are strings here, unlike the decimal CPU values on the
        /// task.
        /// </summary>
        public string Cpu
        {
            get; set;
        }

        /// <summary>
        /// This is a non-nullable int, so a container with no exit code recorded reads as 0.
        /// </summary>
        public int ExitCode
        {
            get; set;
        }

        /// <summary>
        /// This list and NetworkInterfaces have setters and no initializers, so they stay null
        /// until they are assigned.
        /// </summary>
        public List<string> GpuIds { get; set; }

        public string HealthStatus
        {
            get; set;
        }

        public string Image
        {
            get; set;
        }

        public string ImageDigest
        {
            get; set;
        }

        public string LastStatus
        {
            get; set;
        }

        public string Memory
        {
            get; set;
        }

        public string MemoryReservation
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public string Reason
        {
            get; set;
        }

        public string RuntimeId
        {
            get; set;
        }

        public string TaskArn
        {
            get; set;
        }

        public List<EcsTaskContainerNetworkInterface> NetworkInterfaces { get; set; }
    }
}
