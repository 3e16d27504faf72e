/*
 * Describes one row of the "ECS Capacity Providers" worksheet, one row per capacity provider. Each
 * property's Column attribute sets the header and whether the cell is text or a number.
 */
using System;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("ECS Capacity Providers", false, true)]
    public class EcsCapacityProvider
    {
        [Column("Capacity Provider Name", DataType.String)]
        public string CapacityProviderName { get; set; }

        [Column("Capacity Provider ARN", DataType.String)]
        public string CapacityProviderArn { get; set; }

        [Column("Status", DataType.String)]
        public string Status { get; set; }

        [Column("Auto Scaling Group ARN", DataType.String)]
        public string AutoScalingGroupArn { get; set; }

        [Column("Managed Scaling Status", DataType.String)]
        public string ManagedScalingStatus { get; set; }

        /// <summary>
        /// Declared as decimal, unlike the int step sizes and warm-up period below, so a fractional
        /// target can be held.
        /// </summary>
        [Column("Target Capacity", DataType.Number)]
        public decimal TargetCapacity { get; set; }

        [Column("Minimum Scaling Step Size", DataType.Number)]
        public int MinimumScalingStepSize { get; set; }

        [Column("Maximum Scaling Step Size", DataType.Number)]
        public int MaximumScalingStepSize { get; set; }

        [Column("Instance Warm Up Period", DataType.Number)]
        public int InstanceWarmUpPeriod { get; set; }

        /// <summary>
        /// Stored as text rather than a bool, matching Status and Managed Scaling Status above.
        /// </summary>
        [Column("Managed Termination Protection", DataType.String)]
        public string ManagedTerminationProtection { get; set; }
    }
}
