/*
 * Turns the collected virtual machines into one spreadsheet row each. Each VM is joined by id to
 * other collected resources: its primary (or else first) network interface, that interface's first
 * IP configuration and subnet, the virtual network that owns the subnet, its availability set and
 * a referenced public IP address. Ids are matched without regard to case, and anything not found
 * leaves its columns null, zero or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    public class AzureVmDataSource : ISheetDataSource<AzureVm>
    {
        public IList<AzureVm> GetRows(AzureRoot azureRoot)
        {
            var rows = new List<AzureVm>();
            var virtualMachines = azureRoot.Resources?.VirtualMachines;
            var networkInterfaces = azureRoot.Resources?.NetworkInterfaces;
            var virtualNetworks = azureRoot.Resources?.VirtualNetworks;
            var availabilitySets = azureRoot.Resources?.AvailabilitySets;
            var publicIPAddresses = azureRoot.Resources?.PublicIPAddresses;


            // Without a VM list an empty list is returned; the other lists may be null and are
            // checked at each lookup.
            if (virtualMachines == null) return rows;

            foreach (var vm in virtualMachines)
            {
                // Prefers the interface flagged Primary; a VM whose interfaces carry no such flag
                // falls back to the first one listed.
                var networkInterfaceId = vm.NetworkProfile?.NetworkInterfaces?.FirstOrDefault(i => i.Primary == true)?.Id;
                if (networkInterfaceId == null)
                    networkInterfaceId = vm.NetworkProfile?.NetworkInterfaces?.FirstOrDefault()?.Id;

                // Equals with a null id is false, so a VM without interfaces gets no NIC.
                var ni = networkInterfaces?.FirstOrDefault(i => i.Id.Equals(networkInterfaceId, System.StringComparison.OrdinalIgnoreCase));
                var ipConf = ni?.IpConfiguration?.FirstOrDefault();
                // The network is found from the subnet side: the first one whose Subnets include
                // the subnet id of the first IP configuration.
                var vnet = virtualNetworks?.FirstOrDefault(n => n.Subnets.Any(s => s.Id.Equals(ipConf?.Subnet?.Id,System.StringComparison.OrdinalIgnoreCase)));
                var availabilitySet = availabilitySets?.FirstOrDefault(s => s.Id.Equals(vm.AvailabiltySet?.Id, System.StringComparison.OrdinalIgnoreCase));
                // Kept as a new object when nothing matches; a null Address ends up as an empty
                // PublicIp string.
                PublicIpAddress publicIpAddress = new PublicIpAddress();
                if(ni != null)
                {
                    // The collected public IP that one of the NIC's configurations refers to.
                    var validIps = publicIPAddresses?.Where(a => ni.IpConfiguration.Any(i => i.PublicIpAddress != null && i.PublicIpAddress.Id.Equals(a.Id, StringComparison.OrdinalIgnoreCase)));
                    if (validIps != null && validIps.Any())
                    {
                        // Every address left in validIps already satisfies this predicate, so this
                        // takes the first one.
                        publicIpAddress = validIps.FirstOrDefault(a => ni.IpConfiguration.Any(i => i.PublicIpAddress != null));
                    }
                }
                
                

                // Null image parts concatenate as empty, so a VM without an image reference gets
                // the urn ":::"; publisher P, offer O, sku S and version V give "P:O:S:V".
                var image = vm.StorageProfile?.ImageReference;

                rows.Add(new Models.AzureVm()
                {
                    VmName = vm?.Name,
                    Id = vm?.Id,
                    VmId = vm?.VmId,
                    VmState = vm?.InstanceView?.Statuses?.FirstOrDefault(s => s.Code.StartsWith("PowerState",StringComparison.OrdinalIgnoreCase))?.DisplayStatus,

                    VmSize = vm.HardwareProfile?.VmSize,
                    CpuCores = vm.HardwareProfile?.NumberOfCores ?? 0,
                    Memory = vm.HardwareProfile?.MemoryInMB ?? 0,
                    OsDiskSize = vm.HardwareProfile?.OsDiskSizeInMB ?? 0,
                    ResourceDiskSize = vm.HardwareProfile?.ResourceDiskSizeInMB ?? 0,
                    MaxDataDiskCount = vm.HardwareProfile?.MaxDataDiskCount ?? 0,
                    TotalDataDisksSize = (vm.StorageProfile?.DataDisks?.Sum(d => d.DiskSizeGB)) ?? 0,

                    ImageUrn = image?.Publisher + ":" + image?.Offer + ":" + image?.Sku + ":" + image?.ExactVersion,

                    Location = vm?.Location,

                    VirtualNetworkId = vnet?.Id,
                    VirtualNetworkName = vnet?.Name,

                    NetworkInterfaceId = ni?.Id,
                    NetworkInterfaceName = ni?.Name,

                    SubnetId = ipConf?.Subnet?.Id,
                    SubnetName = ipConf?.Subnet?.Id?.Split('/')?.LastOrDefault(),

                    PublicIp = publicIpAddress?.Address ?? "",
                    PrivateIp = ipConf?.PrivateIp ?? "",

                    AvailabilitySetId = availabilitySet?.Id,
                    AvailabilitySetName = availabilitySet?.Name,
                    UpdateDomainCount = availabilitySet?.UpdateDomainCount ?? 0,
                    FaultDomainCount = availabilitySet?.FaultDomainCount ?? 0,
                });
            }

            return rows;
        }
    }
}
