/*
 * Fills a server-discovery view model from the disks reported for one target, adding to what
 * earlier calls left there until the reset method clears it. An update with a non-empty disk array
 * first splits the disks into local and shared, then builds physical servers, targeted VMs and
 * hypervisors in that order through a disk state manager service that hands each server id out
 * only once. The reset method both empties the view model and replaces that service, so servers
 * seen before a reset can appear again afterwards. Counters are added to with += rather than set,
 * so totals span every update since the last reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DotNetPLog;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery
{
    public class ServerDiscoveryModel : IServerDiscoveryModel
    {
        /// <summary>
        /// Kept so that a fresh service can be made on each reset.
        /// </summary>
        private readonly IDiskStateManagerFactory _diskStateManagerFactory;

        /// <summary>
        /// Replaced on every reset; the server ids it remembers decide which servers later updates
        /// still add.
        /// </summary>
        private IDiskStateManagerService _diskStateManagerService;

        public ServerDiscoveryModel(IDiskStateManagerFactory diskStateManagerFactory)
        {
            Enforce.NotNull(diskStateManagerFactory, nameof(diskStateManagerFactory));

            _diskStateManagerFactory = diskStateManagerFactory;
            _diskStateManagerService = _diskStateManagerFactory.GetDiskStateManagerService();
        }

        public void UpdateServerDiscoveryViewModel(ServerDiscoveryViewModel discoveryViewModel, Disk[] disks, Target target, TargetProtocol? protocol, ConnectionType connectionType)
        {
            // An empty array returns at once, leaving every flag, HasAnyDisks included, untouched.
            if (disks.Length == 0)
            {
                return;
            }

            discoveryViewModel.HasAnyDisks = true;

            // Disks are handled before servers; the server steps take the same array but read only
            // each disk's Server.
            UpdateDiskViewModels(discoveryViewModel, disks);

            UpdateServerViewModels(discoveryViewModel, disks, target);
        }

        public void ResetServerDiscoveryViewModel(ServerDiscoveryViewModel serverDiscoveryViewModel)
        {
            if (serverDiscoveryViewModel == null)
            {
                throw new ArgumentNullException(nameof(serverDiscoveryViewModel));
            }

            // New collections are assigned rather than the old ones cleared, so anything still
            // holding the old collections keeps their contents.
            serverDiscoveryViewModel.LocalDisks = new ObservableCollection<DiskViewModel>();
            serverDiscoveryViewModel.SharedDisks = new ObservableCollection<DiskViewModel>();

            serverDiscoveryViewModel.PhysicalServers = new ObservableCollection<ServerViewModel>();

            serverDiscoveryViewModel.VCenters = new HypervisorListViewModel();
            serverDiscoveryViewModel.HyperVs = new HypervisorListViewModel();

            serverDiscoveryViewModel.OtherHypervisorsVirtualMachines = new ObservableCollection<VirtualMachineViewModel>();

            serverDiscoveryViewModel.TargetedVirtualMachines = new ObservableCollection<VirtualMachineViewModel>();

            serverDiscoveryViewModel.PhysicalServersWindowsCount = 0;
            serverDiscoveryViewModel.PhysicalServersLinuxCount = 0;

            serverDiscoveryViewModel.HypervisorsGuestVmsCount = 0;
            serverDiscoveryViewModel.HypervisorsClustersCount = 0;

            serverDiscoveryViewModel.VirtualMachinesDetectedCount = 0;
            serverDiscoveryViewModel.VirtualMachinesTargetedCount = 0;

            serverDiscoveryViewModel.PhysicalMachinesCount = 0;
            serverDiscoveryViewModel.HypervisorsCount = 0;
            serverDiscoveryViewModel.ClusterDiskCount = 0;
            serverDiscoveryViewModel.DiskCount = 0;
            serverDiscoveryViewModel.VirtualMachinesCount = 0;

            serverDiscoveryViewModel.HasHypervisors = false;
            serverDiscoveryViewModel.HasVCenters = false;
            serverDiscoveryViewModel.HasHyperVs = false;
            serverDiscoveryViewModel.HasOtherHypervisors = false;
            serverDiscoveryViewModel.HasLocalDisks = false;
            serverDiscoveryViewModel.HasSharedDisks = false;
            serverDiscoveryViewModel.HasVirtualMachines = false;
            serverDiscoveryViewModel.HasPhysicalServers = false;
            serverDiscoveryViewModel.HasAnyDisks = false;

            // A new service forgets every server id returned so far; without this, servers seen
            // before the reset would be filtered out of every later update.
            _diskStateManagerService = _diskStateManagerFactory.GetDiskStateManagerService();
        }

        private void UpdateServerViewModels(ServerDiscoveryViewModel discoveryViewModel, Disk[] disks, Target target)
        {
            // Order matters because the service remembers ids across calls: an id taken as
            // physical is skipped as a VM or hypervisor, and one taken as a VM is skipped as a
            // hypervisor.
            UpdatePhysicalServersViewModel(discoveryViewModel, disks);

            UpdateVirtualMachinesViewModel(discoveryViewModel, disks);

            UpdateHypervisorServersViewModel(discoveryViewModel, disks, target);
        }

        private static void UpdateDiskViewModels(ServerDiscoveryViewModel discoveryViewModel, Disk[] disks)
        {
            // Groups disks by ClusterId and splits the groups by size: a ClusterId seen once marks
            // a local disk, one seen more than once a shared disk. Example: disks A and B in
            // cluster 7 plus C in cluster 9 give local [C] and shared [A], where A stands for the
            // whole cluster 7 group.
            var groupedDisks = disks
                .GroupBy(d => d.ClusterId)
                .ToLookup(c => c.Count() == 1);

            // Indexing a lookup with a key it lacks yields an empty sequence, so either list may
            // be empty and the Any checks below skip it.
            var localDisks = groupedDisks[true]
                .Select(g => g.FirstOrDefault())
                .ToList();

            // Only the first disk of each multi-disk group is kept, so ClusterDiskCount ends up
            // counting clusters, not disks.
            var clusterDisks = groupedDisks[false]
                .Select(g => g.FirstOrDefault())
                .ToList();

            if (localDisks.Any())
            {
                UpdateLocalDisksViewModel(discoveryViewModel, localDisks);
            }

            if (clusterDisks.Any())
            {
                UpdateSharedDisksViewModel(discoveryViewModel, clusterDisks);
            }
        }

        private static void UpdateLocalDisksViewModel(ServerDiscoveryViewModel discoveryViewModel, List<Disk> localDisks)
        {
            var diskViewModels = localDisks.Select(disk => new DiskViewModel { Disk = disk });

            discoveryViewModel.HasLocalDisks = true;
            // DiskCount counts local disks only; shared ones go to ClusterDiskCount.
            discoveryViewModel.DiskCount += localDisks.Count;

            discoveryViewModel.LocalDisks.AppendAndSort(diskViewModels, disk => disk.Disk.Name);
        }

        private static void UpdateSharedDisksViewModel(ServerDiscoveryViewModel discoveryViewModel, List<Disk> clusterDisks)
        {
            var diskViewModels = clusterDisks.Select(disk => new DiskViewModel { Disk = disk });

            discoveryViewModel.HasSharedDisks = true;
            discoveryViewModel.ClusterDiskCount += clusterDisks.Count;

            discoveryViewModel.SharedDisks.AppendAndSort(diskViewModels, disk => disk.Disk.Name);
        }

        private void UpdateHypervisorServersViewModel(ServerDiscoveryViewModel discoveryViewModel, Disk[] disks, Target target)
        {
            if (disks.Length == 0)
            {
                return;
            }

            // Only servers that host VMs and were not already returned by the service reach this
            // loop.
            var servers = _diskStateManagerService.GetHypervisors(disks);

            foreach (var server in servers)
            {
                // The target's protocol, not the server, picks the grouping, so every hypervisor
                // in one update lands in the same kind of list.
                switch (target.Protocol)
                {
                    case TargetProtocolType.Evteto:
                        discoveryViewModel.HasVCenters = true;
                        // EvteTo hypervisors are grouped under the target name; Hyper-V hosts are
                        // grouped under each server's domain.
                        ProcessServerAsHypervisorViewModel(discoveryViewModel.VCenters, target.Name, server, discoveryViewModel);
                        break;
                    case TargetProtocolType.HyperV:
                        discoveryViewModel.HasHyperVs = true;
                        ProcessServerAsHypervisorViewModel(discoveryViewModel.HyperVs, server.Domain, server, discoveryViewModel);
                        break;

                    case TargetProtocolType.Generic:
                        // Generic hypervisors get no group or cluster; each host becomes one flat
                        // entry under OtherHypervisorsVirtualMachines.
                        var virtualMachine = new VirtualMachineViewModel
                        {
                            HostName = server.Name,
                            OperatingSystem = server.OperatingSystem
                        };

                        discoveryViewModel.HasOtherHypervisors = true;
                        discoveryViewModel.OtherHypervisorsVirtualMachines.AppendAndSort(virtualMachine, vm => vm.HostName);
                        break;

                    // An unrecognised protocol leaves the whole method at the first hypervisor, so
                    // no hypervisor in this update is counted or shown.
                    default:
                        return;
                }

                // Reached only for the three handled protocols. Each hypervisor's guest count goes
                // into both the hypervisor guest total and the overall detected total, e.g. hosts
                // with 4 and 6 guests add 10 to each.
                discoveryViewModel.HasHypervisors = true;
                discoveryViewModel.HypervisorsCount++;
                discoveryViewModel.HypervisorsGuestVmsCount += server.GuestVMCount;
                discoveryViewModel.VirtualMachinesDetectedCount += server.GuestVMCount;
            }
        }

        /// <summary>
        /// Files the hypervisor host itself as an entry, named after the host, in the list for
        /// server.ClusterName inside the group named hypervisorName, creating the group and the
        /// cluster on first use.
        /// </summary>
        private static void ProcessServerAsHypervisorViewModel(ObservableCollection<HypervisorViewModel> hypervisorList, string hypervisorName, Server server, ServerDiscoveryViewModel discoveryViewModel)
        {
            var hypervisorViewModel = GetOrCreateHypervisor(hypervisorList, hypervisorName);

            var clusterVirtualMachines = GetOrCreateClusterVms(discoveryViewModel, hypervisorViewModel, server.ClusterName);

            var virtualMachine = new VirtualMachineViewModel
            {
                HostName = server.Name,
                OperatingSystem = server.OperatingSystem
            };

            clusterVirtualMachines.AppendAndSort(virtualMachine, vm => vm.HostName);
        }

        private void UpdateVirtualMachinesViewModel(ServerDiscoveryViewModel discoveryViewModel, Disk[] disks)
        {
            if (disks.Length == 0)
            {
                return;
            }

            // Servers that are virtual but host no VMs; each one becomes one targeted entry.
            var virtualMachineServers = _diskStateManagerService.GetVirtualMachineServers(disks);

            if (virtualMachineServers.Any())
            {
                var targetedVirtualMachines = virtualMachineServers
                    .Select(server => new VirtualMachineViewModel
                    {
                        HostName = server.Name,
                        OperatingSystem = server.OperatingSystem
                    })
                    .ToList();

                // Guest counts are summed as long and cast to uint before adding, while the
                // targeted count grows by one per VM server.
                discoveryViewModel.VirtualMachinesDetectedCount += (uint)virtualMachineServers.Sum(server => (long)server.GuestVMCount);
                discoveryViewModel.VirtualMachinesTargetedCount += (uint)targetedVirtualMachines.Count;

                discoveryViewModel.HasVirtualMachines = true;
                discoveryViewModel.TargetedVirtualMachines.AppendAndSort(targetedVirtualMachines, vm => vm.HostName);
            }
        }

        private void UpdatePhysicalServersViewModel(ServerDiscoveryViewModel serverDiscoveryViewModel, Disk[] disks)
        {
            if (disks.Length == 0)
            {
                return;
            }

            var servers = _diskStateManagerService.GetPhysicalServers(disks);
            var count = servers.Count;

            if (count > 0)
            {
                serverDiscoveryViewModel.PhysicalMachinesCount += count;
                serverDiscoveryViewModel.HasPhysicalServers = true;

                // Case-insensitive substring match on the OS name; every physical server that
                // doesn't match counts as Linux, e.g. Windows Server, Ubuntu and Solaris give 1
                // Windows and 2 Linux.
                var windowsCount = servers.Count(serverViewModel => serverViewModel.Server.OperatingSystem.ToLower().Contains("windows"));
                serverDiscoveryViewModel.PhysicalServersWindowsCount += windowsCount;

                var linuxCount = count - windowsCount;
                serverDiscoveryViewModel.PhysicalServersLinuxCount += linuxCount;

                // Physical servers' guest VMs also feed the detected total that hypervisors and VM
                // servers add to.
                var guestVmsDetected = servers.Sum(viewModel => (long)viewModel.Server.GuestVMCount);
                serverDiscoveryViewModel.VirtualMachinesDetectedCount += (uint)guestVmsDetected;

                serverDiscoveryViewModel.PhysicalServers.AppendAndSort(servers, viewModel => viewModel.Server.Name);
            }
        }

        /// <summary>
        /// A null clusterName puts the host in the group's NotInCluster list; otherwise the cluster
        /// is found by exact, case-sensitive name.
        /// </summary>
        private static ObservableCollection<VirtualMachineViewModel> GetOrCreateClusterVms(ServerDiscoveryViewModel serverDiscoveryViewModel, HypervisorViewModel hypervisorViewModel, string clusterName)
        {
            ObservableCollection<VirtualMachineViewModel> clusterVirtualMachines;

            if (clusterName == null)
            {
                clusterVirtualMachines = hypervisorViewModel.NotInCluster;

                hypervisorViewModel.HasNotInCluster = true;
            }
            else
            {
                clusterVirtualMachines = hypervisorViewModel.Clusters.FirstOrDefault(cluster => cluster.Name == clusterName)?.Machines;
            }

            // Reached when no list was found; HypervisorsClustersCount grows once per created
            // cluster, so the same cluster name under two hypervisor groups is counted twice.
            if (clusterVirtualMachines == null)
            {
                var newCluster = new HypervisorClusterViewModel
                {
                    Name = clusterName,
                    Machines = new ObservableCollection<VirtualMachineViewModel>(),
                    Visible = true
                };

                clusterVirtualMachines = newCluster.Machines;

                serverDiscoveryViewModel.HypervisorsClustersCount++;

                hypervisorViewModel.Clusters.AppendAndSort(newCluster, cluster => cluster.Name);
            }

            return clusterVirtualMachines;
        }

        /// <summary>
        /// Matches the group by exact name; under HyperV that name is a server's domain, so hosts
        /// of one domain share a group, while under Evteto every host shares the target's name.
        /// </summary>
        private static HypervisorViewModel GetOrCreateHypervisor(ObservableCollection<HypervisorViewModel> hypervisors, string hypervisorName)
        {
            var hypervisorViewModel = hypervisors.FirstOrDefault(h => h.Name == hypervisorName);

            if (hypervisorViewModel == null)
            {
                // A new group starts with empty cluster and not-in-cluster lists, so
                // GetOrCreateClusterVms can add to either straight away.
                hypervisorViewModel = new HypervisorViewModel
                {
                    Name = hypervisorName,
                    Clusters = new ObservableCollection<HypervisorClusterViewModel>(),
                    NotInCluster = new ObservableCollection<VirtualMachineViewModel>(),
                    Visible = true,
                    NotInClusterVisible = true
                };

                hypervisors.AppendAndSort(hypervisorViewModel, hypervisor => hypervisor.Name);
            }
            return hypervisorViewModel;
        }
    }
}
