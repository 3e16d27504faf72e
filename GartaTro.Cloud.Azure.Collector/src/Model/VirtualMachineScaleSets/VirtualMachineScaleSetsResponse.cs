using System.Linq;
using GartaTro.Cloud.Azure.Collector.Collectors;

namespace GartaTro.Cloud.Azure.Collector.Model.VirtualMachineScaleSets
{
    /// <summary>
    /// Scale sets of the subscription, each with its machines.
    /// </summary>
    public class VirtualMachineScaleSetsResponse : ResourceListResponse<VirtualMachineScaleSet>
    {
        public VirtualMachineScaleSetsResponse() : base(AzureResourceGroup.VirtualMachineScaleSets)
        {
        }

        public override int TotalItems => Items.Count + Items.Sum(scaleSet => scaleSet.VirtualMachines.Count);
    }
}
