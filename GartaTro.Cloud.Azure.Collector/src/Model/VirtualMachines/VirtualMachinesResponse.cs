using GartaTro.Cloud.Azure.Collector.Collectors;
using Microsoft.Azure.Management.Compute.Fluent.Models;

namespace GartaTro.Cloud.Azure.Collector.Model.VirtualMachines
{
    /// <summary>
    /// Virtual machines of the subscription, each with its instance view (power state) and a
    /// hardware profile that carries its size's figures.
    /// </summary>
    public class VirtualMachinesResponse : ResourceListResponse<VirtualMachineInner>
    {
        public VirtualMachinesResponse() : base(AzureResourceGroup.VirtualMachines)
        {
        }
    }
}
