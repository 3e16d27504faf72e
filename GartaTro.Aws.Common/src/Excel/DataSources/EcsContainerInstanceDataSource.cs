/*
 * Flattens the container instances of every ECS cluster in the loaded AwsRoot into spreadsheet
 * rows, one per instance with a non-blank ARN. GetRows copies the status, agent, capacity and
 * task-count fields straight across. It derives the two vCPU columns through UnitConverter from
 * the registered and available CPU units, and pulls the Docker version out of the instance's
 * DockerVersion string with GetDockerVersion. Rows are returned sorted by ContainerInstanceArn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EcsContainerInstanceDataSource : ISheetDataSource<EcsContainerInstance>
    {
        public IList<EcsContainerInstance> GetRows(AwsRoot awsRoot)
        {
            var ecsContainerInstance = new List<EcsContainerInstance>();
            // A null anywhere along the root-to-clusters chain leaves this null, so the loop below
            // is skipped and an empty list is returned.
            var containerInstances = awsRoot?.Resources?.Ecs?.Clusters?.SelectMany(x => x.ContainerInstances);

            if (containerInstances != null)
            {
                foreach (var container in containerInstances)
                {
                    // Instances without an ARN produce no row.
                    if (!String.IsNullOrWhiteSpace(container.ContainerInstanceArn))
                    {
                        var newContainerInstance = new EcsContainerInstance()
                        {
                            ContainerInstanceArn = container.ContainerInstanceArn,
                            Ec2InstanceId = container.Ec2InstanceId,
                            Status = container.Status,
                            AgentConnected = container.AgentConnected,
                            AgentVersion = container.AgentVersion,
                            
                            RegisteredCpuUnits = container.RegisteredCpuUnits,
                            AvailableCpuUnits = container.AvailableCpuUnits,
                            AvailableMemoryMb = container.AvailableMemoryMb,
                            RegisteredMemoryMb = container.RegisteredMemoryMb,
                            RunningTasksCount = container.RunningTasksCount,
                            PendingTasksCount = container.PendingTasksCount,
                            CapacityProviderName = container.CapacityProviderName,
                        };

                        newContainerInstance.RegisteredVCpu =
                            UnitConverter.ConvertEcsCpuUnits(container.RegisteredCpuUnits, 3);
                        newContainerInstance.AvailableVCpu =
                            UnitConverter.ConvertEcsCpuUnits(container.AvailableCpuUnits, 3);
                        newContainerInstance.DockerVersion = GetDockerVersion(container.DockerVersion);

                        ecsContainerInstance.Add(newContainerInstance);
                    }
                }
            }

            // Sorting here makes the row order independent of the order in which clusters and
            // their instances were enumerated.
            return ecsContainerInstance.OrderBy(c => c.ContainerInstanceArn).ToList();
        }

        /// <summary>
        /// Returns the trimmed text after the last "DockerVersion:" marker; e.g. "DockerVersion:
        /// 20.10.7" splits into "" and " 20.10.7", giving "20.10.7". If the input is null, or has
        /// no marker and so comes back from Split unchanged, the result equals the input and
        /// String.Empty is returned.
        /// </summary>
        private string GetDockerVersion(string agentVersion)
        {
            var dockerVersion = "DockerVersion:";

            var parsedAgentVersion = agentVersion?.Split(new[] { dockerVersion }, StringSplitOptions.None)?.Last().Trim();
            
            if (parsedAgentVersion != agentVersion)
            {
                return parsedAgentVersion;
            }
            
            return String.Empty;
        }
    }
}
