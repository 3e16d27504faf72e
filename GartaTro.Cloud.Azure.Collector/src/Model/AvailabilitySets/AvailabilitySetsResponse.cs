using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.Compute.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.AvailabilitySets
{
    /// <summary>
    /// Availability sets of the subscription.
    /// </summary>
    public class AvailabilitySetsResponse : ResourceListResponse<AvailabilitySetInner>
    {
        public AvailabilitySetsResponse() : base(AzureResourceGroup.AvailabilitySets)
        {
        }
    }
}
