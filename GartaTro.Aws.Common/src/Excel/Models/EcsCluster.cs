/*
 * Describes one row of the "ECS Clusters" worksheet. It holds a cluster's name, ARN and status,
 * followed by nine int count columns covering container instances, active and draining services,
 * and running and pending tasks, split between EC2 and Fargate.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("ECS Clusters", false, true)]
    public class EcsCluster
    {
        [Column("Cluster Name", DataType.String)]
        public string ClusterName { get; set; }

        [Column("Cluster ARN", DataType.String)]
        public string ClusterArn { get; set; }

        [Column("Status", DataType.String)]
        public string Status { get; set; }

        /// <summary>
        /// Each count is an int, so a count that is never assigned reads as 0 rather than null.
        /// </summary>
        [Column("Container Instances Count", DataType.Number)]
        public int ContainerInstancesCount { get; set; }

        /// <summary>
        /// Services are counted by launch type and state, four columns in all; the task counts
        /// below use the same EC2/Fargate split, with running and pending.
        /// </summary>
        [Column("Active EC2 Services Count", DataType.Number)]
        public int ActiveEc2ServicesCount { get; set; }

        [Column("Draining EC2 Servics Count", DataType.Number)]
        public int DrainingEc2ServicesCount { get; set; }

        [Column("Active Fargate Services Count", DataType.Number)]
        public int ActiveFargateServicesCount { get; set; }

        [Column("Draining Fargate Services Count", DataType.Number)]
        public int DrainingFargateServicesCount { get; set; }

        [Column("Running EC2 Tasks Count", DataType.Number)]
        public int RunningEc2TasksCount { get; set; }

        [Column("Pending EC2 Tasks Count", DataType.Number)]
        public int PendingEc2TasksCount { get; set; }

        [Column("Running Fargate Tasks Count", DataType.Number)]
        public int RunningFargateTasksCount { get; set; }

        [Column("Pending Fargate Tasks Count", DataType.Number)]
        public int PendingFargateTasksCount { get; set; }
    }
}
