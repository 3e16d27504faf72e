/*
 * Flattens the ECS tasks of every cluster in an AwsRoot into EcsTask spreadsheet rows. Each task
 * with a non-blank ARN is copied field by field. It then gets derived columns: a vCPU figure from
 * its CPU units, definition and cluster names cut from their ARNs, and network details read from
 * its attachment key/value details. The rows are sorted by cluster name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EcsTasksDataSource : ISheetDataSource<EcsTask>
    {
        public IList<EcsTask> GetRows(AwsRoot awsRoot)
        {
            var ecsTasks = new List<EcsTask>();

            // The null-conditional chain gives null when any level is missing, and clusters whose
            // Tasks list is null are dropped before flattening, so a partial inventory yields no
            // rows instead of an error.
            IEnumerable<GartaTro.Aws.Common.Models.Ecs.EcsTask> tasks = awsRoot?.Resources?.Ecs?.Clusters?.Where(x => x.Tasks != null).SelectMany(x => x.Tasks);
            if (tasks != null)
            {
                foreach (var task in tasks)
                {
                    if (string.IsNullOrWhiteSpace(task.TaskArn))
                    {
                        continue;
                    }

                    var ecsTask = new EcsTask()
                    {
                        TaskArn = task.TaskArn,
                        TaskPlatformVersion = task.TaskPlatformVersion,
                        LaunchType = task.LaunchType,
                        TaskDefinitionArn = task.TaskDefinitionArn,
                        ClusterArn = task.ClusterArn,
                        ContainerInstanceArn = task.ContainerInstanceArn,
                        CapacityProviderName = task.CapacityProviderName,
                        TaskConnectivityStatus = task.TaskConnectivityStatus,
                        AvailabilityZone = task.AvailabilityZone,
                        CpuUnits = task.CpuUnits,
                        MemoryMb = task.MemoryMb,
                        TaskDesiredStatus = task.TaskDesiredStatus,
                        TaskLastStatus = task.TaskLastStatus,
                        HealthStatus = task.HealthStatus,
                    };

                    ecsTask.VCpu = UnitConverter.ConvertEcsCpuUnits(task.CpuUnits, 3);
                    ecsTask.TaskDefinitionName = GetTaskDefinitionName(task.TaskDefinitionArn);
                    ecsTask.ClusterName = GetClusterName(task.ClusterArn);

                    if (task.Attachments != null)
                    {
                        // Details from all attachments are merged into one sequence, so a key that
                        // appears in several attachments resolves to its first occurrence in
                        // attachment order.
                        IEnumerable<KeyValuePair<string, string>> kvps = task.Attachments.Where(x => x.Details != null).SelectMany(x => x.Details);
                        if (kvps != null && kvps.Any())
                        {
                            ecsTask.SubnetId = TryGetKvpValue(kvps, "subnetId");
                            ecsTask.NetworkInterfaceId = TryGetKvpValue(kvps, "networkInterfaceId");
                            ecsTask.PrivateDnsName = TryGetKvpValue(kvps, "privateDnsName");
                            ecsTask.PrivateIp = TryGetKvpValue(kvps, "privateIPv4Address");
                        }
                    }

                    ecsTasks.Add(ecsTask);
                }
            }

            // OrderBy is stable, so tasks in the same cluster keep their source order; tasks whose
            // cluster name could not be parsed have an empty name and sort first.
            return ecsTasks.OrderBy(c => c.ClusterName).ToList();
        }

        private string TryGetKvpValue(IEnumerable<KeyValuePair<string, string>> kvps, string key)
        {
            // The match is case-insensitive. KeyValuePair is a struct, so FirstOrDefault returns
            // the default pair rather than null when nothing matches; that default pair is the
            // not-found marker, and it turns into an empty string.
            var kvp = kvps.FirstOrDefault(x => x.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (!kvp.Equals(default(KeyValuePair<string,string>)))
            {
                return kvp.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Parses task definition arn for task definition name
        /// </summary>
        /// <returns>Task definition name</returns>
        private string GetTaskDefinitionName(string taskDefinitionArn)
        {
            var delim = "task-definition/";
            // Example: an ARN ending in "task-definition/web:3" gives "web:3", with the revision
            // kept. Without the delimiter, Split returns the whole ARN as its only element, the
            // check below sees it unchanged, and an empty string is returned.
            var taskDefinitionName = taskDefinitionArn.Split(new string[] { delim }, StringSplitOptions.None)?.Last()?.Trim();
            if (taskDefinitionName != taskDefinitionArn)
            {
                return taskDefinitionName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Parses cluster arn for cluster name
        /// </summary>
        /// <returns>Cluster name</returns>
        private string GetClusterName(string clusterArn)
        {
            var delim = "cluster/";
            // This works the same way as GetTaskDefinitionName: an ARN ending in "cluster/prod"
            // gives "prod", and one without "cluster/" gives an empty string.
            var cn = clusterArn.Split(new string[] { delim }, StringSplitOptions.None)?.Last()?.Trim();
            if (cn != clusterArn)
            {
                return cn;
            }
            return string.Empty;
        }
    }
}
