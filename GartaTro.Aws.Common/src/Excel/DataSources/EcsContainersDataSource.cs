/*
 * Builds one spreadsheet row per ECS container with a non-blank ARN, across the tasks of every
 * cluster in the loaded AwsRoot. Each row combines task fields and container fields with a CPU
 * count parsed from the container's Cpu string and its vCPU value from UnitConverter. It also
 * carries network details read from the task attachment linked to the container's first network
 * interface. Rows come back sorted by TaskArn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EcsContainersDataSource : ISheetDataSource<EcsContainer>
    {
        public IList<EcsContainer> GetRows(AwsRoot awsRoot)
        {
            var tasks = new List<EcsContainer>();
            // Only clusters with a non-null Tasks list and at least one task carrying a Containers
            // list are kept, which lets the SelectMany below read cluster.Tasks without a null
            // check.
            var clusters = awsRoot?.Resources?.Ecs?.Clusters?.Where(cluster => cluster.Tasks != null && cluster.Tasks.Any(t => t.Containers != null));
            // Returns an empty list when the chain is null or no cluster qualifies.
            if(clusters == null || !clusters.Any())
            {
                return tasks;
            }

            foreach (var task in clusters.SelectMany(cluster => cluster.Tasks))
            {
                // Containers is null-checked per task here, as the cluster filter only guarantees
                // one task per cluster has containers.
                if (task.Containers != null && task.Containers.Any())
                {
                    foreach (var container in task.Containers)
                    {
                        if (!String.IsNullOrWhiteSpace(container.ContainerArn))
                        {
                            var taskAsInt = 0;
                            // TryParse leaves taskAsInt at 0 when Cpu is null or not an integer,
                            // so "256" gives 256 and "" gives 0.
                            int.TryParse(container.Cpu, out taskAsInt);

                            // Picks the task attachment whose Id matches the AttachmentId of the
                            // container's first network interface; the four network columns below
                            // look up their values in its Details by exact, case-sensitive key
                            // name.
                            var attachment = task.Attachments?
                                .FirstOrDefault(f => f.Id.Equals(container.NetworkInterfaces
                                    .FirstOrDefault()?.AttachmentId));

                            // When no attachment matched or it has no Details, the ?. chains yield
                            // null and each network column falls back to an empty string, as do a
                            // null Memory or MemoryReservation and an empty GpuIds list.
                            tasks.Add(new EcsContainer()
                            {
                                TaskArn = container.TaskArn,
                                TaskPlatformVersion = task.TaskPlatformVersion,
                                LaunchType = task.LaunchType,
                                AvailabilityZone = task.AvailabilityZone,
                                ContainerArn = container.ContainerArn,
                                ContainerName = container.Name,
                                ContainerImage = container.Image,
                                CpuUnits = taskAsInt,
                                vCPU = UnitConverter.ConvertEcsCpuUnits(taskAsInt, 3),
                                MemoryMb = container.Memory ?? "",
                                MemoryReservationMb = container.MemoryReservation ?? "",
                                GpuId = container.GpuIds.FirstOrDefault() ?? "",
                                SubnetId = attachment?.Details?.FirstOrDefault(f => f.Key.Equals("subnetId"))
                                    .Value ?? "",
                                NetworkInterfaceId = attachment?.Details?
                                    .FirstOrDefault(f => f.Key.Equals("networkInterfaceId")).Value ?? "",
                                PrivateDnsName = attachment?.Details?.FirstOrDefault(f => f.Key.Equals("privateDnsName"))
                                    .Value ?? "",
                                PrivateIp = attachment?.Details?
                                    .FirstOrDefault(f => f.Key.Equals("privateIPv4Address")).Value ?? "",
                                ContainerLastStatus = container.LastStatus,
                                ContainerHealthStatus = container.HealthStatus
                            });
                        }
                    }
                }
            }

            // Rows that share a TaskArn end up adjacent after this sort.
            return tasks.OrderBy(c => c.TaskArn).ToList();
        }
    }
}
