/*
 * Builds disk objects from a WMI snapshot and narrows them to usable disks that have performance
 * counters. GetAllDisks joins drive, logical-disk and partition-link entries by disk index and
 * logical disk ID, and names each logical disk "index id", such as "1 D:". GetAllValidDisks
 * filters that result on drive state and keeps the disks whose index matches a counter name. It
 * uses raw counters first and formatted counters only when raw returns none. GetFilteredDisks
 * narrows disks to those named in a lookup list in the same "index id" format.
 */
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.Facades;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;

// ReSharper disable ForCanBeConvertedToForeach

namespace GartaTro.SyvoVel.Models.Impl
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class DiskModel : IDiskModel
    {
        /// <summary>
        /// Facade used only to fetch disk performance counters.
        /// </summary>
        private readonly IWmiFacade _wmiFacade;
        public DiskModel(IWmiFacade wmiFacade)
        {
            _wmiFacade = wmiFacade;
        }

        public async Task<List<BusinessObjects.Disk>> GetAllValidDisks(WmiInformation wmiInformation,
            IWmiConnector wmiConnector, CancellationToken cancellationToken)
        {
            var allDisks = GetAllDisks(wmiInformation);

            // Keeps drives with media loaded, a status of "OK" in any letter case, and a size
            // above 1048576 (1024 × 1024). The query is deferred and runs in the loop below.
            var filteredDisks = allDisks.Where(disk => disk.MediaLoaded &&
                                                       disk.Status.Equals("OK", System.StringComparison.OrdinalIgnoreCase) &&
                                                       disk.Size > 1048576L);

            var diskPerformanceCounterList = await GetRawDiskPerformanceList(wmiConnector, cancellationToken);

            // Formatted counters are fetched only as a fallback when the raw list is empty.
            if (!diskPerformanceCounterList.Any())
            {
                diskPerformanceCounterList = await GetFormattedDiskPerformanceList(wmiConnector, cancellationToken);
            }

            List<BusinessObjects.Disk> validDiskCounterList = new List<BusinessObjects.Disk>();

            foreach (var disk in filteredDisks)
            {
                // A disk matches a counter named exactly by its index, e.g. "2", or a counter
                // whose name begins with the index and a space, e.g. "2 E:". Disks with no
                // matching counter are dropped.
                if (diskPerformanceCounterList != null && diskPerformanceCounterList.Any(
                    counter => counter.Name.Equals(disk.Index.ToString(), System.StringComparison.OrdinalIgnoreCase) ||
                               ExtractIndexFromDeviceName(counter.Name) == disk.Index))
                {
                    validDiskCounterList.Add(disk);
                }
            }

            return validDiskCounterList;
        }

        /// <summary>
        /// A disk with logical disks keeps only those whose "index id" name appears in the lookup,
        /// and it is returned even when none match. A disk without logical disks is returned only
        /// when a lookup name equals its index.
        /// </summary>
        public List<BusinessObjects.Disk> GetFilteredDisks(List<DomainObjects.Disk> disksLookupSource, List<BusinessObjects.Disk> allDisks)
        {
            var disksToReturn = new List<BusinessObjects.Disk>();

            foreach (var disk in allDisks)
            {            
                var filteredLogicalDisks = new List<BusinessObjects.LogicalDisk>();

                if (disk.LogicalDisks != null && disk.LogicalDisks.Any())
                {
                    foreach (var logicalDisk in disk.LogicalDisks)
                    {
                        // Built like the names GetAllDisks assigns, e.g. disk 1 with D: gives "1
                        // D:", and compared without regard to case.
                        var diskTocheck = $"{disk.Index} {logicalDisk.Id}";
                        var matchingDisk =
                            disksLookupSource.FirstOrDefault(domainDisk =>
                                domainDisk.Name.Equals(diskTocheck, System.StringComparison.OrdinalIgnoreCase));
                        if (matchingDisk != null)
                        {
                            filteredLogicalDisks.Add(logicalDisk);
                        }
                    }
                    var filteredDisk = new BusinessObjects.Disk(disk) { LogicalDisks = filteredLogicalDisks };
                    disksToReturn.Add(filteredDisk);
                }

                else if (disksLookupSource.FirstOrDefault(domainDisk => disk.Index.ToString() == domainDisk.Name) != null)
                {
                    disksToReturn.Add(disk);
                }

            }
            return disksToReturn;
        }

        /// <summary>
        /// Both counter methods forward to the facade with the same connector and token.
        /// </summary>
        public async Task<List<BusinessObjects.DiskPerformance>> GetRawDiskPerformanceList(IWmiConnector wmiConnector,
            CancellationToken cancellationToken)
        {
            return await _wmiFacade.GetRawDiskPerformanceList(wmiConnector, cancellationToken, null);
        }

        public async Task<List<BusinessObjects.DiskPerformance>> GetFormattedDiskPerformanceList(IWmiConnector wmiConnector,
            CancellationToken cancellationToken)
        {
            return await _wmiFacade.GetFormattedDiskPerformanceList(wmiConnector, cancellationToken, null);
        }

        public IEnumerable<BusinessObjects.Disk> GetAllDisks(WmiInformation wmiInformation)
        {
            var disks = new List<BusinessObjects.Disk>();

            var logicalDisks = new List<BusinessObjects.LogicalDisk>();
            foreach (var item in wmiInformation.LogicalDisk)
            {
                logicalDisks.Add(new BusinessObjects.LogicalDisk
                {
                    Id = item.DeviceID,
                    FreeSpace = item.FreeSpace,
                    Size = item.Size
                });
            }

            // Each WMI logical-disk-to-partition link becomes a DiskPartition holding its parent
            // disk index and logical disk ID. A malformed link throws here.
            var diskPartitions = wmiInformation.LogicalDiskToPartition.Select(ParseDiskPartition).ToList();

            foreach (var item in wmiInformation.DiskDrive)
            {
                var disk = new BusinessObjects.Disk
                {
                    Id = item.DeviceID,
                    Index = item.Index,
                    Manufacturer = item.Manufacturer,
                    Model = item.Model,
                    Size = item.Size,
                    SerialNumber = item.SerialNumber,
                    MediaLoaded = item.MediaLoaded,
                    Status = item.Status
                };
                // Where is deferred, so Partitions re-filters the shared partition list each time
                // it is enumerated.
                disk.Partitions = diskPartitions.Where(partition => partition.ParentDiskIndex == disk.Index);

                // A logical disk belongs to this drive when any of the drive's partitions links to
                // that logical disk's ID.
                disk.LogicalDisks = logicalDisks.Where(logicalDisk =>
                    disk.Partitions.Any(partition => partition.LogicalDiskId == logicalDisk.Id)).ToList();
                foreach (var logicalDisk in disk.LogicalDisks)
                {
                    logicalDisk.Name = $"{disk.Index} {logicalDisk.Id}";
                }

                disks.Add(disk);
            }
            
            foreach (var disk in disks)
            {
                // Logical disks are ordered by their "index id" name, so within one drive they
                // sort by ID.
                var sortedLogicalDisks = disk.LogicalDisks.OrderBy(logicalDisk => logicalDisk.Name);
                disk.LogicalDisks = sortedLogicalDisks.ToList(); 
            }


            // Drives are returned ordered by their WMI device ID string.
            return disks.OrderBy(disk => disk.Id).ToList();
        }

        private static DiskPartition ParseDiskPartition(WmiLogicalDiskToPartition partitionMap)
        {
            var partitionPath = partitionMap.Antecedent;
            // Example: an Antecedent ending in Win32_DiskPartition.DeviceID="Disk #1, Partition
            // #0" yields "Disk #1" and " Partition #0", giving disk 1 and partition 0. If the
            // marker text is absent, index [1] throws IndexOutOfRangeException.
            var splitPartitionChunks = partitionMap.Antecedent.Split("\\root\\cimv2:Win32_DiskPartition.DeviceID=")[1].Trim('"').Split(',');
            var diskIndex = int.Parse(splitPartitionChunks[0].Split('#')[1]);
            var partitionIndex = int.Parse(splitPartitionChunks[1].Split('#')[1]);
            // A Dependent ending in Win32_LogicalDisk.DeviceID="D:" yields "D:", which matches
            // LogicalDisk.Id taken from the logical-disk entries.
            var logicalDiskId = partitionMap.Dependent.Split("\\root\\cimv2:Win32_LogicalDisk.DeviceID=")[1].Trim('"');

            return new GartaTro.SyvoVel.BusinessObjects.DiskPartition
            {
                PartitionId = partitionPath,
                ParentDiskIndex = diskIndex,
                PartitionIndex = partitionIndex,
                LogicalDiskId = logicalDiskId
            };
        }

        /// <summary>
        /// Reads a leading integer from a counter name such as "1 D: E:"; a non-numeric start
        /// yields -1, so it matches no disk.
        /// </summary>
        private static int ExtractIndexFromDeviceName(string deviceName)
        {

            string[] deviceParts = deviceName.Split(' ');
            // An empty name splits into one empty part, which fails to parse and gives -1.
            return int.TryParse(deviceParts[0], out var parsedInteger) ? parsedInteger : -1;
        }
    }
}
