/*
 * Sorts the servers attached to an array of disks into three disjoint kinds and hands each server
 * out at most once per service instance. Every public method takes the same path: check the array,
 * take each disk's Server, keep those of the requested kind, then drop any whose Id is already in
 * the shared id set and record the rest. Because that set lives as long as the instance, a server
 * returned by one call, of any kind, is skipped by every later call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNetPLog;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery
{
    public class DiskStateManagerService : IDiskStateManagerService
    {
        /// <summary>
        /// Ids of every server already returned by any public method; it only grows, so starting
        /// over needs a new instance.
        /// </summary>
        private readonly HashSet<uint> _serverIds;

        public DiskStateManagerService()
        {
            _serverIds = new HashSet<uint>();
        }

        public List<ServerViewModel> GetPhysicalServers(Disk[] disks)
        {

            return GetDistinctServersByType(disks, ServerType.PHYSICAL)
                .Select(server => new ServerViewModel
                {
                    Server = server
                })
                .ToList();
        }

        public List<Server> GetVirtualMachineServers(Disk[] disks)
        {
            return GetDistinctServersByType(disks, ServerType.VIRTUAL).ToList();
        }

        public List<Server> GetHypervisors(Disk[] disks)
        {
            return GetDistinctServersByType(disks, ServerType.HYPERVSIOR).ToList();
        }

        private IEnumerable<Server> GetDistinctServersByType(Disk[] disks, ServerType type)
        {
            Enforce.NotNull(disks, nameof(disks));

            var filtered = FilterServersFromDisks(disks, type);
            var distinctServers = new List<Server>();

            foreach (var server in filtered)
            {
                if (!_serverIds.Contains(server.Id))
                {
                    _serverIds.Add(server.Id);

                    distinctServers.Add(server);
                }
            }

            return distinctServers;
        }

        /// <summary>
        /// Hosting VMs is checked first: such a host is a hypervisor whether or not it is itself
        /// virtual, and the other two cases split the rest by IsVirtual, so each server matches
        /// exactly one kind.
        /// </summary>
        private IEnumerable<Server> FilterServersFromDisks(Disk[] disks, ServerType type)
        {
            var servers = disks.Select(disk => disk.Server);

            switch (type)
            {
                case ServerType.HYPERVSIOR:
                    return servers.Where(server => server.HostsVMs);
                case ServerType.VIRTUAL:
                    return servers.Where(server => server.IsVirtual && !server.HostsVMs);
                case ServerType.PHYSICAL:
                    return servers.Where(server => !server.IsVirtual && !server.HostsVMs);
                default:
                    // Reached for any ServerType value other than the three handled above.
                    throw new NotImplementedException($"No case implemented for ServerType {type}");
            }
        }
    }
}
