/*
 * Turns every machine of every scale set into one sheet row, tagged with its parent set's id, name
 * and location. The machine's interface and subnet come from its network profiles. Each name is
 * the last segment of its id. The virtual network is found by searching all networks for the
 * subnet id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    /// <summary>
    /// One row per machine across all scale sets, carrying its parent set's id, name and location.
    /// </summary>
    public class ScaleSetVmDataSource : ISheetDataSource<ScaleSetVm>
    {
        public IList<ScaleSetVm> GetRows(AzureRoot azureRoot)
        {
            var vmss = new List<ScaleSetVm>();
            var vnets = azureRoot.Resources.VirtualNetworks;

            // With no scale set list, the sheet is empty rather than failing.
            if (azureRoot.Resources.VirtualMachineScaleSets == null)
                return vmss;

            foreach (var resource in azureRoot.Resources.VirtualMachineScaleSets)
            {
                // A scale set without a machine list adds no rows.
                if (resource.VirtualMachines == null)
                    continue;

                foreach (var vm in resource.VirtualMachines)
                {
                    var source = vm.StorageProfile?.ImageReference;
                    // Only the first interface and the first IP configuration of the first
                    // interface configuration are reported.
                    var networkInterfaceId = vm.NetworkProfile?.NetworkInterfaces?.FirstOrDefault()?.Id;
                    // The subnet comes from the interface configuration, not from the interface
                    // picked above, so the two columns may describe different entries.
                    var subnetId = vm.NetworkProfileConfiguration?.NetworkInterfaceConfigurations?.FirstOrDefault()?.IpConfigurations?.FirstOrDefault()?.Subnet?.Id;

                    // ExactVersion is used here, while the scale set sheet uses Version; a blank
                    // URN collapses to empty as there.
                    var imageUrn = $"{source?.Publisher}:{source?.Offer}:{source?.Sku}:{source?.ExactVersion}";
                    // With no image reference, all four parts are null and the URN is ":::", which
                    // becomes empty once the colons are stripped.
                    if (string.IsNullOrWhiteSpace(imageUrn.Replace(":", string.Empty)))
                        imageUrn = string.Empty;

                    // For example, an interface id ending in "/networkInterfaces/nic0" gives the
                    // name "nic0". The network columns come from the first network owning a subnet
                    // with this id, ignoring case. The data disk size is the sum over all data
                    // disks, or 0 when there are none.
                    vmss.Add(new ScaleSetVm
                    {
                        Id = vm.Id,
                        Sku = vm.Sku?.Name,
                        DataDiskSize = vm.StorageProfile?.DataDisks?.Sum(d => d.DiskSizeGB) ?? 0,
                        ImageURN = imageUrn,
                        InstanceId = vm.InstanceId,
                        Location = resource.Location,
                        Name = vm.Name,
                        NetworkInterfaceId = networkInterfaceId,
                        NetworkInterfaceName = networkInterfaceId?.Substring(networkInterfaceId.LastIndexOf("/") + 1),
                        OSDiskSizeGB = vm.StorageProfile?.OsDisk?.DiskSizeGB ?? 0,
                        ScaleSetId = resource.Id,
                        ScaleSetName = resource.Name,
                        SubnetId = subnetId,
                        SubnetName = subnetId?.Substring(subnetId.LastIndexOf("/") + 1),
                        VirtualNetworkId = vnets?.FirstOrDefault(vn => vn.Subnets?.Any(sn => string.Equals(sn.Id, subnetId, StringComparison.OrdinalIgnoreCase)) == true)?.Id,
                        VirtualNetworkName = vnets?.FirstOrDefault(vn => vn.Subnets?.Any(sn => string.Equals(sn.Id, subnetId, StringComparison.OrdinalIgnoreCase)) == true)?.Name,
                        vmId = vm.VmId
                    });
                }
            }

            return vmss;
        }
    }
}
