/*
 * Describes one ECS service. It holds its cluster, launch type, task counts, task definition,
 * deployment percentages, capacity provider strategy and scheduling strategy.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    public class EcsService
    {
        public string ServiceName
        {
            get; set;
        }

        public string ServiceArn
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

        public string LaunchType
        {
            get; set;
        }

        public string PlatformVersion
        {
            get; set;
        }

        public int DesiredCount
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

        public string TaskDefinitionName
        {
            get; set;
        }

        public string TaskDefinitionArn
        {
            get; set;
        }

        public int DeploymentMaximumPercent
        {
            get; set;
        }

        public int DeploymentMinimumHealthyPercent
        {
            get; set;
        }

        /// <summary>
        /// This list has a setter and no initializer, so it is null until it is assigned.
        /// </summary>
        public List<EcsServiceCapacityProviderStrategyItem> EcsServiceCapacityProviderStrategyItems { get; set; }

        public string SchedulingStrategy
        {
            get; set;
        }
    }
}
