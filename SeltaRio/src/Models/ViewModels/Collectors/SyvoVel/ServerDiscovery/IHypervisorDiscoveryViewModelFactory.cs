/*
 * Contract for building discovery-tree entries: a hypervisor node from a server, a cluster node
 * from a name, and a virtual-machine entry from a server.
 */
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using GartaTro.SyvoVel.DomainObjects;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery
{
    public interface IHypervisorDiscoveryViewModelFactory
    {
        HypervisorViewModel CreateHypervisorViewModel(Server server);

        HypervisorClusterViewModel CreateHypervisorClusterViewModel(string clusterName);

        VirtualMachineViewModel CreateVirtualMachineViewModel(Server virtualMachine);
    }
}
