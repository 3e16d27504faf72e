/*
 * Describes one ECS service: its cluster ARN, launch type, desired, running and pending task
 * counts, task definition reference, deployment percentage bounds and capacity provider strategy.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models.Ecs
{
    public class EcsService
    {
        public string ServiceName { get; set; }
        public string ServiceArn { get; set; }
        public string ClusterArn { get; set; }
        public string Status { get; set; }
        public string LaunchType { get; set; }
        public string PlatformVersion { get; set; }
        public int DesiredCount { get; set; }
        public int RunningTasksCount { get; set; }
        public int PendingTasksCount { get; set; }
        public string TaskDefinitionName { get; set; }
        public string TaskDefinitionArn { get; set; }
        public int DeploymentMaximumPercent { get; set; }
        public int DeploymentMinimumHealthyPercent { get; set; }
        /// <summary>
        /// Stays null until assigned. Its item type is declared beside EcsTaskDefinition.
        /// </summary>
        public List<EcsServiceCapacityProviderStrategyItem> EcsServiceCapacityProviderStrategyItems { get; set; }
        public string SchedulingStrategy { get; set; }
    }
}
