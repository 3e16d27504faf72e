/*
 * Describes one ECS cluster. It holds service and task counts split by launch style and state, the
 * names of its capacity providers, and lists of its container instances, services and tasks.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    public class EcsCluster
    {
        public string ClusterName
        {
            get; set;
        }

        public string ClusterArn
        {
            get; set;
        }

        public string Status
        {
            get; set;
        }

        public int ContainerInstancesCount
        {
            get; set;
        }

        public int ActiveEc2ServicesCount
        {
            get; set;
        }

        public int DrainingEc2ServicesCount
        {
            get; set;
        }

        public int ActiveFargateServicesCount
        {
            get; set;
        }

        public int DrainingFargateServicesCount
        {
            get; set;
        }

        public int RunningEc2TasksCount
        {
            get; set;
        }

        public int PendingEc2TasksCount
        {
            get; set;
        }

        public int RunningFargateTasksCount
        {
            get; set;
        }

        public int PendingFargateTasksCount
        {
            get; set;
        }

        /// <summary>
        /// Unlike the three lists below, this one has a setter and no initializer, so it stays null
        /// until it is assigned.
        /// </summary>
        public List<string> CapacityProviders { get; set; }

        /// <summary>
        /// These three lists are created with the cluster and have no setter, so they are never
        /// null and are filled in place.
        /// </summary>
        public List<EcsContainerInstance> ContainerInstances { get; } = new List<EcsContainerInstance>();

        public List<EcsService> Services { get; } = new List<EcsService>();

        public List<EcsTask> Tasks { get; } = new List<EcsTask>();
    }
}
