/*
 * Turns the services of every ECS cluster in the loaded AwsRoot into spreadsheet rows, skipping
 * services with a blank name. Most columns are copied directly from the service.
 * TaskDefinitionName is cut from the task definition ARN by GetTaskDefinitionName. The capacity
 * provider columns come from the service's first capacity provider strategy item only. Rows are
 * sorted by ServiceName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EcsServiceDataSource : ISheetDataSource<EcsService>
    {
        public IList<EcsService> GetRows(AwsRoot awsRoot)
        {
            var ecsService = new List<EcsService>();
            // Null anywhere in the root-to-clusters chain makes this null, so no rows are built
            // and an empty list is returned.
            var services = awsRoot?.Resources?.Ecs?.Clusters?.SelectMany(x => x.Services);

            if (services != null)
            {
                foreach (var service in services)
                {
                    if (!string.IsNullOrWhiteSpace(service.ServiceName))
                    {
                        var newService = new EcsService()
                        {
                            ServiceArn = service.ServiceArn,
                            ServiceName = service.ServiceName,
                            ClusterArn = service.ClusterArn,
                            Status = service.Status,
                            LaunchType = service.LaunchType,
                            PlatformVersion = service.PlatformVersion,
                            DesiredCount = service.DesiredCount,
                            RunningTasksCount = service.RunningTasksCount,
                            PendingTasksCount = service.PendingTasksCount,
                            TaskDefinitionArn = service.TaskDefinitionArn,
                            DeploymentMaximumPercent = service.DeploymentMaximumPercent,
                            DeploymentMinimumHealthyPercent = service.DeploymentMinimumHealthyPercent,
                            SchedulingStrategy = service.SchedulingStrategy
                        };

                        newService.TaskDefinitionName = GetTaskDefinitionName(service.TaskDefinitionArn);

                        // Only the first strategy item is reported and any later items are
                        // ignored; when there are none, the three capacity provider fields keep
                        // their defaults.
                        if (service.EcsServiceCapacityProviderStrategyItems != null && service.EcsServiceCapacityProviderStrategyItems.Any())
                        {
                            var strategyItems = service.EcsServiceCapacityProviderStrategyItems.FirstOrDefault();

                            if (strategyItems != null)
                            {
                                newService.CapacityProviderBase = strategyItems.Base;
                                newService.CapacityProviderName = strategyItems.CapacityProvider;
                                newService.CapacityProviderWeight = strategyItems.Weight;
                            }
                        }

                        ecsService.Add(newService);
                    }
                }
            }

            return ecsService.OrderBy(c => c.ServiceName).ToList();
        }

        /// <summary>
        /// Returns the trimmed text after the last "task-definition/" marker, so an ARN ending in
        /// ":task-definition/web:3" gives "web:3". Null input, or an ARN without the marker, comes
        /// back from Split unchanged, so it equals the input and String.Empty is returned.
        /// </summary>
        private string GetTaskDefinitionName(string taskDefinitionArn)
        {
            var taskDefinitionName = "task-definition/";
            
            var parsedTaskDefinitionArn = taskDefinitionArn?.Split(new[] { taskDefinitionName }, StringSplitOptions.None)?.Last().Trim();

            if (parsedTaskDefinitionArn != taskDefinitionArn)
            {
                return parsedTaskDefinitionArn;
            }
            
            return String.Empty;
        }
    }
}
