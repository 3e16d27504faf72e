/*
 * Copies ECS clusters into spreadsheet rows, with their container instance, service and task
 * counts split between EC2 and Fargate. Only clusters with a non-blank name are kept, and the rows
 * are returned sorted by name.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EcsClustersDataSource : ISheetDataSource<EcsCluster>
    {
        public IList<EcsCluster> GetRows(AwsRoot awsRoot)
        {
            var clusters = new List<EcsCluster>();

            // A null awsRoot, Resources, Ecs or Clusters list is treated as no clusters, giving an
            // empty list.
            var ecsClusters = awsRoot?.Resources?.Ecs?.Clusters;
            if (ecsClusters != null)
            {
                foreach (var ecsCluster in ecsClusters)
                {
                    // Clusters with a null, empty or whitespace name produce no row.
                    if (!string.IsNullOrWhiteSpace(ecsCluster.ClusterName))
                    {
                        // Counts are copied unchanged; no totals across EC2 and Fargate are
                        // computed here.
                        var cluster = new EcsCluster()
                        {
                            ClusterArn = ecsCluster.ClusterArn,
                            ClusterName = ecsCluster.ClusterName,
                            Status = ecsCluster.Status,
                            ContainerInstancesCount = ecsCluster.ContainerInstancesCount, 
                            ActiveEc2ServicesCount = ecsCluster.ActiveEc2ServicesCount,
                            DrainingEc2ServicesCount = ecsCluster.DrainingEc2ServicesCount,
                            ActiveFargateServicesCount = ecsCluster.ActiveFargateServicesCount,
                            DrainingFargateServicesCount = ecsCluster.DrainingFargateServicesCount,
                            RunningEc2TasksCount = ecsCluster.RunningEc2TasksCount,
                            PendingEc2TasksCount = ecsCluster.PendingEc2TasksCount,
                            RunningFargateTasksCount = ecsCluster.RunningFargateTasksCount,
                            PendingFargateTasksCount = ecsCluster.PendingFargateTasksCount

                        };

                        clusters.Add(cluster);
                    }
                }
            }

            // Ties on ClusterName keep input order, since OrderBy is a stable sort.
            return clusters.OrderBy(c => c.ClusterName).ToList();
        }
    }
}
