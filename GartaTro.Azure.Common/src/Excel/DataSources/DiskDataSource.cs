/*
 * Builds one spreadsheet row for each managed disk attached to a virtual machine in an AzureRoot
 * snapshot. GetRows indexes the known disks by lower-cased id and walks the virtual machines in
 * name order. For each machine it adds that machine's data disk rows first and then one OS disk
 * row. Each row is built by BuildDiskRow, which merges machine and disk fields. If either the disk
 * or the machine collection is null, the result is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    public class DiskDataSource : ISheetDataSource<Disk>
    {
        public IList<Disk> GetRows(AzureRoot azureRoot)
        {
            var results = new List<Disk>();
            // Lower-casing the keys lets the later lookups match ids that differ only in case; two
            // ids that become equal after lower-casing make ToDictionary throw.
            var disks = azureRoot.Resources.Disks?.ToDictionary(k => k.Id.ToLower());
            if (disks == null)
                return results;

            var virtualMachines = azureRoot.Resources.VirtualMachines?.OrderBy(virtualMachine => virtualMachine.Name);
            if (virtualMachines == null)
                return results;

            foreach (var virtualMachine in virtualMachines)
            {
                var dataDisks = GetDataDisks(virtualMachine, disks);
                var osDisk = GetOsDisk(virtualMachine, disks);

                results.AddRange(dataDisks);
                // This adds a row for every machine, even when its OS disk is not found; in that
                // case the row is a blank Disk with default values.
                results.Add(osDisk);
            }

            return results;
        }

        private IList<Disk> GetDataDisks(AzureVirtualMachine virtualMachine, Dictionary<string, AzureDisk> disks)
        {
            var results = new List<Disk>();
            var diskIds = virtualMachine.StorageProfile?.DataDisks;
            if (diskIds == null)
                return results;

            foreach (var diskId in diskIds)
            {
                // A data disk with no managed disk id, or with an id missing from the dictionary,
                // is skipped and yields no row.
                if (diskId.ManagedDisk?.Id == null || !disks.ContainsKey(diskId.ManagedDisk.Id.ToLower()))
                    continue;

                var disk = disks[diskId.ManagedDisk.Id.ToLower()];
                var diskRow = BuildDiskRow(disk, virtualMachine, "Data Disk");
                results.Add(diskRow);
            }

            return results;
        }

        private Disk GetOsDisk(AzureVirtualMachine virtualMachine, Dictionary<string, AzureDisk> disks)
        {
            Disk osDisk = new Disk();

            var dataDisk = virtualMachine.StorageProfile?.OsDisk;
            // When the id is null or not in the dictionary, the blank Disk created above is
            // returned unchanged.
            if (dataDisk?.ManagedDisk?.Id == null || string.IsNullOrEmpty(dataDisk.ManagedDisk.Id.ToLower()) ||
                !disks.ContainsKey(dataDisk.ManagedDisk.Id.ToLower()))
                return osDisk;
            
            var disk = disks[dataDisk.ManagedDisk.Id.ToLower()];
            osDisk = BuildDiskRow(disk, virtualMachine, "OS Disk");

            return osDisk;
        }

        private Disk BuildDiskRow(AzureDisk disk, AzureVirtualMachine virtualMachine, string diskType)
        {
            var azureDiskRow = new Disk
            {
                VmName = virtualMachine.Name,
                VmId = virtualMachine.Id,
                Location = virtualMachine.Location,
                VmStatus = virtualMachine.InstanceView?.Statuses?.FirstOrDefault(s => s.Code.StartsWith("PowerState", StringComparison.OrdinalIgnoreCase))?.DisplayStatus,
                VmSize = virtualMachine.HardwareProfile?.VmSize,
                Name = disk.Name,
                Id = disk.Id,
                Type = diskType,
                Size = disk.Size.HasValue ? Excel.Helpers.UnitConverter.Convert(disk.Size.Value, Excel.Helpers.Metric.B, Excel.Helpers.Metric.GiB) : 0,
                Iops = disk.IopsReadWrite.GetValueOrDefault(),
                Throughput = disk.Throughput.GetValueOrDefault(),
                Sku = disk.Sku?.Name,
                Tier = disk.Tier,
                State = disk.State,
                EncryptionType = disk.Encryption?.Type
            };

            return azureDiskRow;
        }
    }
}
