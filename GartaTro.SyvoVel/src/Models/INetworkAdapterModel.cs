/*
 * Builds a server's NetworkAdapter list from WmiInformation and a live WMI connector. It also
 * tests whether a NetworkInterfacePerformance entry belongs to an adapter, given the adapter's
 * name and configuration description.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;

namespace GartaTro.SyvoVel.Models
{
    public interface INetworkAdapterModel
    {
        Task<List<NetworkAdapter>> GetNetworkAdapters(WmiInformation wmiInformation, Server server, IWmiConnector wmiConnector, CancellationToken cancellationToken);
        bool IsNetworkAdapterMatch(NetworkInterfacePerformance networkInterfacePerformance, string networkAdapterName, string networkAdapterConfigurationDescription);
    }
}
