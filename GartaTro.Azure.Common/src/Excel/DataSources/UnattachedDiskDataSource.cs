/*
 * Builds one row for each managed disk whose ID is not referenced as an OS or data disk by any
 * virtual machine. All IDs are lowercased before comparison, so matching ignores case. The disk
 * IDs minus the attached IDs are then looked up in a dictionary of disks to copy their properties
 * into rows.
 */
using GartaTro.Azure.Common.Excel.Helpers;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    public class UnattachedDiskDataSource : ISheetDataSource<UnattachedDisk>
    {
        public IList<UnattachedDisk> GetRows(AzureRoot azureRoot)
        {
            var rows = new List<UnattachedDisk>();

            var unattachedDiskIds = GetUnattachedDiskIds(azureRoot);

            var unattachedDiskRows = BuildUnattachedDiskRows(azureRoot, unattachedDiskIds);

            rows.AddRange(unattachedDiskRows);

            return rows;
        }

        private IEnumerable<string> GetUnattachedDiskIds(AzureRoot azureRoot)
        {
            var attachedDiskIds = GetAttachedDiskIds(azureRoot);
            var allDiskIds = azureRoot.Resources.Disks?.Select(disk => disk.Id.ToLower()) ?? Enumerable.Empty<string>();
            // Except yields distinct IDs. A null attached set, which happens when there are no
            // virtual machines, counts as empty.
            return allDiskIds.Except(attachedDiskIds ?? Enumerable.Empty<string>());
        }

        private IEnumerable<string> GetAttachedDiskIds(AzureRoot azureRoot) 
        {
            // Data disks without a ManagedDisk are skipped. Their IDs are lowercased to match the
            // keys built from Disks.
            var dataDiskIds = azureRoot?.Resources?.VirtualMachines?
                .Where(virtualMachine => virtualMachine.StorageProfile?.DataDisks != null)
                .SelectMany(virtualMachine => virtualMachine.StorageProfile?.DataDisks)
                .Where(disk => disk?.ManagedDisk != null)
                .Select(disk => disk?.ManagedDisk.Id?.ToLower());

            // OS disks with an empty or null managed ID are dropped here before lowercasing.
            var osDiskIds = azureRoot?.Resources?.VirtualMachines?
                .Where(virtualMachine => virtualMachine?.StorageProfile?.OsDisk != null)
                .Select(virtualMachine => virtualMachine?.StorageProfile?.OsDisk)
                .Where(disk => disk?.ManagedDisk != null && !string.IsNullOrEmpty(disk?.ManagedDisk.Id))
                .Select(disk => disk?.ManagedDisk?.Id.ToLower());

            return dataDiskIds?.Union(osDiskIds ?? new List<string>());
        }

        private List<UnattachedDisk> BuildUnattachedDiskRows(AzureRoot azureRoot, IEnumerable<string> unattachedDiskIds)
        {
            var outputRows = new List<UnattachedDisk>();
            // Keys are lowercased IDs, so two disks whose IDs differ only by case make
            // ToDictionary throw.
            var disks = azureRoot.Resources.Disks?.ToDictionary(k => k.Id.ToLower());

            foreach (var diskId in unattachedDiskIds)
            {
                // Every ID here came from Disks, so the lookup finds its entry.
                var disk = disks[diskId.ToLower()];

                var row = new UnattachedDisk
                {
                    Name = disk.Name,
                    Id = disk.Id,
                    Location = disk.Location,
                    Size = disk.Size.HasValue ? UnitConverter.Convert(disk.Size.Value, Metric.B, Metric.GiB) : 0,
                    Iops = disk.IopsReadWrite?? 0,
                    Throughput = disk.Throughput ?? 0,
                    Sku = disk.Sku?.Name,
                    Tier = disk.Tier,
                    State = disk.State,
                    EncryptionType = disk.Encryption?.Type
                };

                outputRows.Add(row);
            }

            return outputRows;
        }
    }
}
