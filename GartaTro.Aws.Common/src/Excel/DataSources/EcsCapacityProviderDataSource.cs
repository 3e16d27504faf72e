/*
 * Copies ECS capacity providers field by field into spreadsheet rows, keeping only those with a
 * non-blank name, and returns them sorted by name.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EcsCapacityProviderDataSource : ISheetDataSource<EcsCapacityProvider>
    {

        public IList<EcsCapacityProvider> GetRows(AwsRoot awsRoot)
        {
            var capacityProviders = new List<EcsCapacityProvider>();

            // The null-conditional chain makes a null awsRoot, Resources, Ecs or CapacityProviders
            // yield an empty list instead of throwing.
            var ecsCapacityProviders = awsRoot?.Resources?.Ecs?.CapacityProviders;
            if (ecsCapacityProviders != null)
            {
                foreach (var ecsCapacityProvider in ecsCapacityProviders)
                {
                    // Providers with a null, empty or whitespace name are dropped, which also
                    // means every sort key below is non-blank.
                    if (!string.IsNullOrWhiteSpace(ecsCapacityProvider.CapacityProviderName))
                    {
                        var capacityProvider = new EcsCapacityProvider()
                        {
                            CapacityProviderName = ecsCapacityProvider.CapacityProviderName,
                            CapacityProviderArn = ecsCapacityProvider.CapacityProviderArn,
                            Status = ecsCapacityProvider.Status,
                            AutoScalingGroupArn = ecsCapacityProvider.AutoScalingGroupArn,
                            ManagedScalingStatus = ecsCapacityProvider.ManagedScalingStatus,
                            TargetCapacity = ecsCapacityProvider.TargetCapacity,
                            MinimumScalingStepSize = ecsCapacityProvider.MinimumScalingStepSize,
                            MaximumScalingStepSize = ecsCapacityProvider.MaximumScalingStepSize,
                            InstanceWarmUpPeriod = ecsCapacityProvider.InstanceWarmUpPeriod,
                            ManagedTerminationProtection = ecsCapacityProvider.ManagedTerminationProtection
                        };

                        capacityProviders.Add(capacityProvider);
                    }
                }
            }

            // Sorted by name with the default string comparer; providers sharing a name keep their
            // input order because OrderBy is stable.
            return capacityProviders.OrderBy(c => c.CapacityProviderName).ToList();
        }

    }
}
