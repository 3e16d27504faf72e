/*
 * Describes one ECS cluster with summary counts of container instances, services and tasks, split
 * by EC2 and Fargate, plus lists of the matching detail objects. The counts and the lists are set
 * independently, and nothing here keeps them in agreement.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models.Ecs
{
    public class EcsCluster
    {
        public string ClusterName { get; set; }
        public string ClusterArn { get; set; }
        public string Status { get; set; }
        public int ContainerInstancesCount { get; set; }
        public int ActiveEc2ServicesCount { get; set; }
        public int DrainingEc2ServicesCount { get; set; }
        public int ActiveFargateServicesCount { get; set; }
        public int DrainingFargateServicesCount { get; set; }
        public int RunningEc2TasksCount { get; set; }
        public int PendingEc2TasksCount { get; set; }
        public int RunningFargateTasksCount { get; set; }
        public int PendingFargateTasksCount { get; set; }
        /// <summary>
        /// Unlike the three lists below, this one has no initializer and stays null until assigned.
        /// </summary>
        public List<string> CapacityProviders { get; set; }
        public List<EcsContainerInstance> ContainerInstances { get; set; } = new List<EcsContainerInstance>();
        public List<EcsService> Services { get; set; } = new List<EcsService>();
        public List<EcsTask> Tasks { get; set; } = new List<EcsTask>();
    }
}
