/*
 * Builds one spreadsheet row per network interface by joining it to its virtual machine, to the
 * virtual network that holds its first IP configuration's subnet, and to a public IP address that
 * any of its IP configurations references. Every id match ignores case. Rows with a VM name come
 * first, sorted by VM name and then by interface id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    public class NetworkInterfaceDataSource : ISheetDataSource<NetworkInterfaceRow>
    {
        public IList<NetworkInterfaceRow> GetRows(AzureRoot azureRoot)
        {
            var rows = new List<NetworkInterfaceRow>();

            var virtualMachines = azureRoot.Resources?.VirtualMachines;
            var networkInterfaces = azureRoot.Resources?.NetworkInterfaces;
            var virtualNetworks = azureRoot.Resources?.VirtualNetworks;
            var publicIpAddresses = azureRoot.Resources?.PublicIPAddresses;

            // An interface with no matching VM still gets a row with empty VM columns, but a
            // missing VM or interface collection yields an empty list; missing networks or public
            // IPs only leave those columns empty.
            if (virtualMachines == null || networkInterfaces == null)
                return rows;

            foreach (var ni in networkInterfaces)
            {
                // When the interface has no VM reference, Equals gets null and returns false, so
                // vm stays null.
                var vm = virtualMachines?.FirstOrDefault(v => v.Id.Equals(ni.VirtualMachine?.Id, StringComparison.OrdinalIgnoreCase));
                // Only the first IP configuration's subnet is used to find the network.
                var vnet = virtualNetworks?.FirstOrDefault(n => n.Subnets.Any(s => s.Id.Equals(ni.IpConfiguration.FirstOrDefault()?.Subnet?.Id, StringComparison.OrdinalIgnoreCase)));
                // Takes the first public IP, in list order, whose id appears in any IP
                // configuration.
                var pip = publicIpAddresses?.FirstOrDefault(a => ni.IpConfiguration.Any(i => i.PublicIpAddress != null && i.PublicIpAddress.Id.Equals(a.Id, StringComparison.OrdinalIgnoreCase)));

                // VmStatus is the display text of the first status whose code starts with
                // "PowerState"; SubnetName is the last '/' segment of the subnet id.
                rows.Add(new NetworkInterfaceRow
                {
                    VmName = vm?.Name,
                    VmId = vm?.Id,
                    Location = vm?.Location,
                    VmSize = vm?.HardwareProfile?.VmSize,
                    VmStatus = vm?.InstanceView?.Statuses?.FirstOrDefault(s => s.Code.StartsWith("PowerState", StringComparison.OrdinalIgnoreCase))?.DisplayStatus,
                    NetworkInterfaceId = ni.Id,
                    NetworkInterfaceName = ni.Name,
                    VirtualNetworkId = vnet?.Id,
                    VirtualNetworkName = vnet?.Name,
                    SubnetId = ni.IpConfiguration.FirstOrDefault()?.Subnet?.Id,
                    SubnetName = ni.IpConfiguration.FirstOrDefault()?.Subnet?.Id?.Split('/').LastOrDefault(),
                    PublicIp = pip?.Address,
                    PrivateIp = ni.IpConfiguration.FirstOrDefault()?.PrivateIp,
                    Primary = ni.IpConfiguration.FirstOrDefault()?.Primary.ToString(),
                });
            }

            // OrderByDescending on a bool puts true first, so named-VM rows lead; for example VMs
            // "b", "a" and one unattached interface sort as a, b, unattached.
            rows = rows
                    .OrderByDescending(x => !string.IsNullOrWhiteSpace(x.VmName))
                    .ThenBy(y => y.VmName)
                    .ThenBy(z => z.NetworkInterfaceId)
                    .ToList();

            return rows;
        }
    }
}
