/*
 * Creates display nodes for the hypervisor tree. A hypervisor node gets empty cluster and
 * unclustered-VM collections, a cluster node gets an empty machine list, and VM leaves are created
 * separately. Callers fill the collections, and the hypervisor and cluster nodes start visible.
 */
using GartaTro.SyvoVel.DomainObjects;
using System;
using System.Collections.ObjectModel;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;

namespace SeltaRio.SyvoVel.ServerDiscovery.Impl
{
    public class HypervisorDiscoveryViewModelFactory : IHypervisorDiscoveryViewModelFactory
    {

        /// <summary>
        /// The node's Name comes from the server's Domain, not its Name.
        /// </summary>
        public HypervisorViewModel CreateHypervisorViewModel(Server server)
        {
            return new HypervisorViewModel()
            {
                Name = server.Domain,
                Clusters = new ObservableCollection<HypervisorClusterViewModel>(),
                NotInCluster = new ObservableCollection<VirtualMachineViewModel>(),
                Visible = true
            };
        }

        public HypervisorClusterViewModel CreateHypervisorClusterViewModel(string clusterName)
        {
            return new HypervisorClusterViewModel()
            {
                Name = clusterName,
                Machines = new ObservableCollection<VirtualMachineViewModel>(),
                Visible = true
            };
        }

        /// <summary>
        /// Copies only the host name and operating system.
        /// </summary>
        public VirtualMachineViewModel CreateVirtualMachineViewModel(Server virtualMachine)
        {
            return new VirtualMachineViewModel()
            {
                HostName = virtualMachine.Name,
                OperatingSystem = virtualMachine.OperatingSystem
            };
        }
    }
}
