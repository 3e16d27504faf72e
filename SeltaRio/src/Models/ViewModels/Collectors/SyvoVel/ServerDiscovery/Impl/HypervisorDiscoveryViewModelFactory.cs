/*
 * Builds the three kinds of entries in the discovery tree from domain objects: a hypervisor node
 * from a Server, an empty cluster node from a name, and a virtual-machine leaf from a Server.
 * Hypervisor and cluster nodes start visible, with empty observable child collections that callers
 * fill afterwards.
 */
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using GartaTro.SyvoVel.DomainObjects;
using System.Collections.ObjectModel;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery.Impl
{
    public class HypervisorDiscoveryViewModelFactory : IHypervisorDiscoveryViewModelFactory
    {
        /// <summary>
        /// The node's Name is taken from server.Domain, not server.Name.
        /// </summary>
        public HypervisorViewModel CreateHypervisorViewModel(Server server)
            => new HypervisorViewModel
            {
                Name = server.Domain,
                Clusters = new ObservableCollection<HypervisorClusterViewModel>(),
                NotInCluster = new ObservableCollection<VirtualMachineViewModel>(),
                Visible = true
            };

        public HypervisorClusterViewModel CreateHypervisorClusterViewModel(string clusterName)
            => new HypervisorClusterViewModel
            {
                Name = clusterName,
                Machines = new ObservableCollection<VirtualMachineViewModel>(),
                Visible = true
            };

        /// <summary>
        /// Only HostName and OperatingSystem are copied, and unlike the other two factories,
        /// Visible is not set here.
        /// </summary>
        public VirtualMachineViewModel CreateVirtualMachineViewModel(Server virtualMachine)
            => new VirtualMachineViewModel()
            {
                HostName = virtualMachine.Name,
                OperatingSystem = virtualMachine.OperatingSystem
            };
    }
}
