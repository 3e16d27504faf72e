/*
 * Flat record of one ECS capacity provider: its name, ARN and status, its Auto Scaling group ARN,
 * and its managed scaling and termination protection settings. Numeric fields read 0 when unset.
 */
namespace GartaTro.Aws.Common.Models.Ecs
{
    public class EcsCapacityProvider
    {
        public string CapacityProviderName { get; set; }
        public string CapacityProviderArn { get; set; }
        public string Status { get; set; }
        public string AutoScalingGroupArn { get; set; }
        public string ManagedScalingStatus { get; set; }
        public decimal TargetCapacity { get; set; }
        public int MinimumScalingStepSize { get; set; }
        public int MaximumScalingStepSize { get; set; }
        public int InstanceWarmUpPeriod { get; set; }
        public string ManagedTerminationProtection { get; set; }
    }
}
