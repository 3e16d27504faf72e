/*
 * Defines the row shape of the "ECS Services" sheet, with one instance per service and only
 * attribute-tagged properties. It uses the same header names as the other ECS models for columns
 * such as "Status", "Launch Type" and "Capacity Provider Name", so those columns carry the same
 * titles across sheets.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("ECS Services", false, true)]
    public class EcsService
    {
        [Column("Service Name", DataType.Text)]
        public string ServiceName { get; set; }

        [Column("Service ARN", DataType.Text)]
        public string ServiceArn { get; set; }

        [Column("Cluster ARN", DataType.Text)]
        public string ClusterArn { get; set; }

        [Column("Status", DataType.Text)]
        public string Status { get; set; }

        [Column("Launch Type", DataType.Text)]
        public string LaunchType { get; set; }

        [Column("Platform Version", DataType.Text)]
        public string PlatformVersion { get; set; }

        /// <summary>
        /// Desired, running and pending counts are independent ints. A service with desired 3,
        /// running 2 and pending 1 is stored exactly so, and nothing here checks that the counts
        /// agree.
        /// </summary>
        [Column("Desired Count", DataType.Number)]
        public int DesiredCount { get; set; }

        [Column("Running Tasks Count", DataType.Number)]
        public int RunningTasksCount { get; set; }

        [Column("Pending Tasks Count", DataType.Number)]
        public int PendingTasksCount { get; set; }

        [Column("Task Definition Name", DataType.Text)]
        public string TaskDefinitionName { get; set; }

        [Column("Task Definition ARN", DataType.Text)]
        public string TaskDefinitionArn { get; set; }

        [Column("Deployment Maximum Percent", DataType.Number)]
        public int DeploymentMaximumPercent { get; set; }

        [Column("Deployment Minimum Healthy Percent", DataType.Number)]
        public int DeploymentMinimumHealthyPercent { get; set; }

        /// <summary>
        /// A row holds only one capacity provider name, weight and base. A service with several
        /// providers needs the filling code to pick one or to write several rows.
        /// </summary>
        [Column("Capacity Provider Name", DataType.Text)]
        public string CapacityProviderName { get; set; }

        [Column("Capacity Provider Weight", DataType.Number)]
        public int CapacityProviderWeight { get; set; }

        [Column("Capacity Provider Base", DataType.Number)]
        public int CapacityProviderBase { get; set; }

        [Column("Scheduling Strategy", DataType.Text)]
        public string SchedulingStrategy { get; set; }
    }
}
