/*
 * Builds a server's network adapter list by joining WMI adapter records, adapter configuration
 * records and per-interface performance entries. GetNetworkAdapters pairs adapters with
 * configurations by index and uses IsNetworkAdapterMatch to find each adapter's performance entry
 * by name. Each matched performance entry is removed from the shared list so it pairs with only
 * one adapter. IsNetworkAdapterPhysical picks its physical-or-virtual test from the server's
 * operating system major version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.Facades;
using GartaTro.SyvoVel.Infrastructure;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;

namespace GartaTro.SyvoVel.Models.Impl
{
    public class NetworkAdapterModel : INetworkAdapterModel
    {
        /// <summary>
        /// Upper-case terms for older systems: an adapter whose upper-cased name contains any of
        /// these is treated as virtual.
        /// </summary>
        private static readonly string[] CommonVirtualNetworkInterfaceDescriptionTerms =
        {
            "VPN",
            "VIRTUAL",
            "EVTETO"
        };

        private readonly IWmiFacade _wmiFacade;

        public NetworkAdapterModel(IWmiFacade wmiFacade)
        {
            _wmiFacade = wmiFacade;
        }

        public async Task<List<NetworkAdapter>> GetNetworkAdapters(WmiInformation wmiInformation, Server server, IWmiConnector wmiConnector, CancellationToken cancellationToken)
        {
            var result = new List<NetworkAdapter>();

            // This list is fetched before the empty check and is shrunk below as entries are
            // claimed by adapters.
            var networkInterfacePerformanceList = await _wmiFacade.GetNetworkInterfacePerformanceList(wmiConnector, cancellationToken);

            // Max throws when the adapter list is empty, so an empty list yields no adapters.
            if (!wmiInformation.NetworkAdapter.Any())
                return result;

            var maximumIndex = wmiInformation.NetworkAdapter.Select(networkAdapter => networkAdapter.Index).Max();

            // Every index from 0 to the highest is visited, so gaps are harmless: with indices {0,
            // 3}, indices 1 and 2 find no adapter and are skipped, and kept adapters keep their
            // WMI index.
            for (var index = 0; index <= maximumIndex; index++)
            {
                var newAdapter = new NetworkAdapter
                {
                    Index = index
                };

                var networkAdapter = wmiInformation.NetworkAdapter.FirstOrDefault(adapter => adapter.Index == newAdapter.Index);
                var networkAdapterConfiguration = wmiInformation.NetworkAdapterConfiguration.FirstOrDefault(adapter => adapter.Index == newAdapter.Index);

                // An adapter is kept only if both records exist for this index, it has a MAC
                // address and it reports a nonzero speed.
                if (networkAdapter == null || networkAdapterConfiguration == null || String.IsNullOrEmpty(networkAdapter.MACAddress) || networkAdapter.Speed == 0)
                    continue;
                
                // The first entry in list order that matches wins, so list order decides ties
                // between similar names.
                var networkInterfacePerformance = networkInterfacePerformanceList.FirstOrDefault(performance => IsNetworkAdapterMatch(performance, networkAdapter.Name, networkAdapterConfiguration.Description));

                if (networkInterfacePerformance == null)
                    continue;

                // Without this removal, two adapters whose names share a prefix could both claim
                // the same performance entry.
                networkInterfacePerformanceList.Remove(networkInterfacePerformance);

                newAdapter.Name = networkAdapter.Name;
                newAdapter.ConfigurationDescription = networkAdapterConfiguration.Description;
                newAdapter.Speed = networkAdapter.Speed;
                newAdapter.IsPhysical = IsNetworkAdapterPhysical(networkAdapter, server);
                // A missing address array becomes an empty list, so callers never see null here.
                newAdapter.ConfiguredIpAddresses = new List<string>(networkAdapterConfiguration.IPAddress ?? Array.Empty<string>());
                result.Add(newAdapter);
            }

            return result;
        }

        public bool IsNetworkAdapterMatch(NetworkInterfacePerformance networkInterfacePerformance, string networkAdapterName, string networkAdapterConfigurationDescription)
        {
            // The performance name must begin with the adapter name or the configuration
            // description, compared case-insensitively under the invariant culture.
            var match = networkInterfacePerformance.Name.BeginsWith(networkAdapterName, System.StringComparison.InvariantCultureIgnoreCase, true) ||
                         networkInterfacePerformance.Name.BeginsWith(networkAdapterConfigurationDescription, System.StringComparison.InvariantCultureIgnoreCase, true);

            if (!match)
            {
                // Aliases are consulted only when the direct comparisons fail; a null result
                // leaves the method returning false.
                var aliases = NetworkAdapterNameAliasMap.GetAliasArray(networkAdapterName);

                if (aliases != null)
                {
                    match = aliases.Any(alias =>
                        networkInterfacePerformance.Name.BeginsWith(alias, System.StringComparison.InvariantCultureIgnoreCase, true) ||
                        networkInterfacePerformance.Name.BeginsWith(alias, System.StringComparison.InvariantCultureIgnoreCase, true));
                }
            }

            return match;
        }

        public bool IsNetworkAdapterPhysical(WmiNetworkadapter networkAdapter, Server server)
        {
            // The major version is the text before the first dot: "6.1.7601" gives 6, so the WMI
            // PhysicalAdapter flag is used, while "5.2.3790" gives 5 and falls through to the name
            // test.
            if (int.Parse(server.OperatingSystemVersion.Split('.')[0]) > 5)
            {
                return networkAdapter.PhysicalAdapter;
            }
            // For example, an adapter named "My Vpn Adapter" upper-cases to contain "VPN" and is
            // reported as not physical.
            return !CommonVirtualNetworkInterfaceDescriptionTerms.Any(term => networkAdapter.Name.ToUpperInvariant().Contains(term));
        }
    }
}
