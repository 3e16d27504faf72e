/*
 * Expands each ECS task definition in the loaded AwsRoot into one spreadsheet row per container
 * definition, repeating the task-level fields on every row of that definition. GetRows walks the
 * definitions and hands each one, together with the shared result list, to
 * PopulateEcsTaskDefinitions, which appends the rows. The two Set helpers then fill the
 * compatibility columns as comma-separated text. The finished list is sorted by TaskDefinitionArn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;
using EcsTaskDefinitionModel = GartaTro.Aws.Common.Models.Ecs.EcsTaskDefinition;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EcsTaskDefinitionDataSource : ISheetDataSource<EcsTaskDefinition>
    {
        public IList<EcsTaskDefinition> GetRows(AwsRoot awsRoot)
        {
            var ecsTaskDefinitions = new List<EcsTaskDefinition>();
            var taskDefinitions = awsRoot?.Resources?.Ecs?.TaskDefinitions;

            if (taskDefinitions != null)
            {
                foreach (var td in taskDefinitions)
                {
                    PopulateEcsTaskDefinitions(td, ecsTaskDefinitions);
                }
            }

            // LINQ's OrderBy is stable, so the rows of one definition stay together and keep their
            // container order.
            return ecsTaskDefinitions.OrderBy(c => c.TaskDefinitionArn).ToList();
        }

        /// <summary>
        /// Appends rows to the caller's list instead of returning them; a definition with no
        /// container definitions or with a blank TaskDefinitionArn adds nothing.
        /// </summary>
        private void PopulateEcsTaskDefinitions(EcsTaskDefinitionModel td, List<EcsTaskDefinition> ecsTaskDefinitions)
        {
            if (td.ContainerDefinitions != null && td.ContainerDefinitions.Any())
            {
                foreach (var container in td.ContainerDefinitions)
                {
                    // The ARN belongs to the definition, not the container, so this check passes
                    // or fails for all of the definition's containers alike.
                    if (!String.IsNullOrWhiteSpace(td.TaskDefinitionArn))
                    {
                        var newTaskDefinition = new EcsTaskDefinition()
                        {
                            TaskDefinitionArn = td.TaskDefinitionArn,
                            Status = td.Status,
                            Family = td.Family,
                            TaskCpuUnits = td.TaskCpuUnits,
                            TaskVCpu = UnitConverter.ConvertEcsCpuUnits(td.TaskVCpu, 3),
                            TaskMemoryMb = td.TaskMemoryMb,
                            NetworkMode = td.NetworkMode,
                            
                            ContainerName = container.ContainerName,
                            ContainerImage = container.ContainerImage,
                            ContainerCpuUnits = container.ContainerCpuUnits,
                            ContainerVCPU = UnitConverter.ConvertEcsCpuUnits(container.ContainerCpuUnits, 3),
                            ContainerMemoryMb = container.ContainerMemoryMb,
                            ContainerMemoryReservationMb = container.ContainerMemoryReservationMb,
                            ContainerPort = container.ContainerPort,
                            HostPort = container.HostPort,
                            ContainerPortProtocol = container.ContainerPortProtocol,
                            ContainerEssential = container.ContainerEssential
                        };

                        SetTaskDefinitionCompatibilities(td, newTaskDefinition);
                        SetTaskDefinitionRequiredCompatibilities(td, newTaskDefinition);

                        ecsTaskDefinitions.Add(newTaskDefinition);
                    }
                }
            }
        }

        /// <summary>
        /// Joins the values with ", ", so EC2 and FARGATE become "EC2, FARGATE"; a null or empty
        /// list leaves Compatibilities unset.
        /// </summary>
        private void SetTaskDefinitionCompatibilities(EcsTaskDefinitionModel td,EcsTaskDefinition newTaskDefinition)
        {
            if (td.Compatibilities != null && td.Compatibilities.Any())
            {
                newTaskDefinition.Compatibilities = String.Join(", ", td.Compatibilities);
            }
        }
        
        /// <summary>
        /// Applies the same joining rule to RequiresCompatibilities; a null or empty list leaves
        /// RequiredCompatibilities unset.
        /// </summary>
        private void SetTaskDefinitionRequiredCompatibilities(EcsTaskDefinitionModel td,EcsTaskDefinition newTaskDefinition)
        {
            if (td.RequiresCompatibilities != null && td.RequiresCompatibilities.Any())
            {
                newTaskDefinition.RequiredCompatibilities = String.Join(", ", td.RequiresCompatibilities);
            }
        }
    }
}
