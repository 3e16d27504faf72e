/*
 * Builds discovery view models for a hypervisor and for a virtual machine from Server objects, and
 * for a hypervisor cluster from its name alone.
 */
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using GartaTro.SyvoVel.DomainObjects;

namespace SeltaRio.SyvoVel.ServerDiscovery
{
    public interface IHypervisorDiscoveryViewModelFactory
    {
        HypervisorViewModel CreateHypervisorViewModel(Server server);

        HypervisorClusterViewModel CreateHypervisorClusterViewModel(string clusterName);

        VirtualMachineViewModel CreateVirtualMachineViewModel(Server virtualMachine);
    }
}
