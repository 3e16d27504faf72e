/*
 * Holds one ECS capacity provider, with its linked auto scaling group and its managed scaling and
 * termination protection settings.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    public class EcsCapacityProvider
    {
        public string CapacityProviderName
        {
            get; set;
        }

        public string CapacityProviderArn
        {
            get; set;
        }

        public string Status
        {
            get; set;
        }

        public string AutoScalingGroupArn
        {
            get; set;
        }

        public string ManagedScalingStatus
        {
            get; set;
        }

        /// <summary>
        /// The target capacity is a decimal, while the scaling step sizes and the warm-up period
        /// below are whole numbers.
        /// </summary>
        public decimal TargetCapacity
        {
            get; set;
        }

        public int MinimumScalingStepSize
        {
            get; set;
        }

        public int MaximumScalingStepSize
        {
            get; set;
        }

        public int InstanceWarmUpPeriod
        {
            get; set;
        }

        public string ManagedTerminationProtection
        {
            get; set;
        }
    }
}
