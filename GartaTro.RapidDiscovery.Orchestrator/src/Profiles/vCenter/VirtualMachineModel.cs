/*
 * Wraps a single inventoried virtual machine and projects it into report rows, reading everything
 * from the one object passed to the constructor. The summary-row builder totals virtual and guest
 * disk sizes, converts memory and disk figures between storage units, and asks the address-list
 * method for the addresses it places in the row. The disk-row builder makes one row per guest disk
 * and repeats the machine's identifying fields on each row. The three public methods do not change
 * any state, so they can be called in any order and any number of times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.RapidDiscovery.Orchestrator.Profiles.vCenter
{
    public class VirtualMachineModel
    {
        /// <summary>
        /// Must not be null, because every method reads it without a check and would throw on first
        /// use; its collection properties, however, may be null and are treated as empty.
        /// </summary>
        private readonly VirtualMachine _virtualMachine;

        public VirtualMachineModel(VirtualMachine virtualMachine)
        {
            _virtualMachine = virtualMachine;
        }

        /// <summary>
        /// Builds the summary row; disk totals are summed once up front because several columns and
        /// the occupancy figure reuse them.
        /// </summary>
        public ExcelGen.Model.vCenter.VirtualMachineRow GetVirtualMachineRowDataSourceItem()
        {
            // A null Disks or GuestDisks collection yields 0 rather than an exception; guest used
            // space is worked out per disk as capacity minus free space, since only those two
            // values are read.
            var virtualDiskMaxCapacityBytes = _virtualMachine.Disks?.Sum(disk => disk.CapacityBytes) ?? 0;
            var virtualDiskUsedCapacityBytes = _virtualMachine.Disks?.Sum(disk => disk.UsedBytes) ?? 0;
            var guestDiskMaxCapacityBytes = _virtualMachine.GuestDisks?.Sum(disk => disk.CapacityBytes) ?? 0;
            var guestDiskUsedCapacityBytes = _virtualMachine.GuestDisks?.Sum(disk => (disk.CapacityBytes - disk.FreeSpaceBytes)) ?? 0;

            // Byte and MiB figures go through UnitConverter and are then cast to long, so any
            // fractional part it returns is truncated; the guest-disk columns fall back to the
            // virtual-disk totals when the guest totals are 0, e.g. no guest disks reported but
            // 40960 MiB of virtual disk gives a guest capacity column of 40960 MiB; timestamps
            // with a year before 1900, such as a default DateTime, are left null instead of being
            // formatted.
            var result = new ExcelGen.Model.vCenter.VirtualMachineRow
                         {
                             MobId = _virtualMachine.ManagedObjectId,
                             Name = _virtualMachine.Name,
                             Hostname = _virtualMachine.Hostname,
                             IsRunning = _virtualMachine.IsRunning.ToString().ToUpper(),
                             PowerState = _virtualMachine.PowerState,
                             OperatingSystem = _virtualMachine.OperatingSystem,
                             DiskCount = _virtualMachine.Disks?.Count,
                             NetworkInterfaceCount = _virtualMachine.EthernetCardCount,
                             CpuCount = _virtualMachine.CpuCount,
                             ProvisionedMemoryMib = _virtualMachine.MemoryMib,
                             UsedMemoryMib = _virtualMachine.MemoryUsedMib,
                             ConsumedMemoryMib = _virtualMachine.ConsumedMemoryMib,
                             ProvisionedMemoryBytes =
                                 (long) UnitConverter.ConvertStorageSizeUnit(_virtualMachine.MemoryMib, StorageSizeUnit.MiB,
                                                                             StorageSizeUnit.Bytes, 2),
                             UsedMemoryBytes = (long) UnitConverter.ConvertStorageSizeUnit(_virtualMachine.MemoryUsedMib,
                                                                                           StorageSizeUnit.MiB,
                                                                                           StorageSizeUnit.Bytes, 2),
                             ConsumedMemoryBytes =
                                 (long) UnitConverter.ConvertStorageSizeUnit(_virtualMachine.ConsumedMemoryMib, StorageSizeUnit.MiB,
                                                                             StorageSizeUnit.Bytes, 2),
                             VirtualDiskSizeMib =
                                 (long) UnitConverter.ConvertStorageSizeUnit(virtualDiskMaxCapacityBytes, StorageSizeUnit.Bytes,
                                                                             StorageSizeUnit.MiB, 2),
                             VirtualDiskUsedMib = (long) UnitConverter.ConvertStorageSizeUnit(virtualDiskUsedCapacityBytes,
                                                                                              StorageSizeUnit.Bytes, StorageSizeUnit.MiB, 2),
                             GuestDisksCapacityMib = (long) UnitConverter.ConvertStorageSizeUnit(guestDiskMaxCapacityBytes == 0
                                                         ? virtualDiskMaxCapacityBytes
                                                         : guestDiskMaxCapacityBytes, StorageSizeUnit.Bytes,
                                                     StorageSizeUnit.MiB, 2),
                             GuestDisksUsedMib = (long) UnitConverter.ConvertStorageSizeUnit(guestDiskUsedCapacityBytes == 0
                                                         ? virtualDiskUsedCapacityBytes
                                                         : guestDiskUsedCapacityBytes, StorageSizeUnit.Bytes,
                                                     StorageSizeUnit.MiB, 2),
                             EvteToToolsVersion = _virtualMachine.EvteToToolsVersion,
                             ConnectionState = _virtualMachine.ConnectionState,
                             IsTemplate = _virtualMachine.IsTemplate.ToString().ToUpper(),
                             UnsharedMib = (long)UnitConverter.ConvertStorageSizeUnit(_virtualMachine.UnsharedCapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.MiB, 2),
                             Uuid = _virtualMachine.Uuid,
                             InstanceUuid = _virtualMachine.InstanceUuid,
                             BootTime = _virtualMachine.BootTime.Year < 1900
                                            ? null
                                            : _virtualMachine.BootTime.ToString("yyyy/MM/dd HH:mm"),
                             DateProvisioned = _virtualMachine.DateProvisioned.Year < 1900
                                                   ? null
                                                   : _virtualMachine.DateProvisioned.ToString("yyyy/MM/dd HH:mm"),
                             ImageBackup = _virtualMachine.ImageBackup
                         };

            // Three cases: guest used 0 gives 100; virtual used above 0 gives guest used as a
            // percentage of virtual used, rounded to two places, e.g. 30 GiB over 60 GiB gives
            // 50.00 and the result is not capped at 100; guest used above 0 with virtual used 0
            // gives 0, which also keeps the division from running with a zero divisor.
            if (virtualDiskUsedCapacityBytes > 0 || guestDiskUsedCapacityBytes == 0)
                result.OccupancyPercentage = guestDiskUsedCapacityBytes == 0
                                                 ? 100
                                                 : Math.Round((100 * guestDiskUsedCapacityBytes) / (decimal) virtualDiskUsedCapacityBytes, 2);
            else
                result.OccupancyPercentage = 0;

            // Uses the defaults, so IPv4 comes first and fe80 addresses are gone; only the first
            // four entries fill columns, and any further addresses are not written to the row.
            var ipAddressList = GetIpAddressList();

            if (ipAddressList.Count > 0)
                result.IpAddress1 = ipAddressList[0];

            if (ipAddressList.Count > 1)
                result.IpAddress2 = ipAddressList[1];

            if (ipAddressList.Count > 2)
                result.IpAddress3 = ipAddressList[2];

            if (ipAddressList.Count > 3)
                result.IpAddress4 = ipAddressList[3];

            return result;
        }

        /// <summary>
        /// Returns one row per guest disk, in the order the guest disks are listed, and an empty
        /// list rather than null when none are known.
        /// </summary>
        public List<ExcelGen.Model.vCenter.VirtualMachineDiskRow> GetVirtualMachineDiskRowDataSourceItem()
        {
            // Used capacity is capacity minus free space, each converted on its own, so after
            // truncation Used plus Free MiB can come out one below Capacity MiB.
            var results = _virtualMachine.GuestDisks?.Select(virtualMachineDisk => new ExcelGen.Model.vCenter.VirtualMachineDiskRow
                                                                                   {
                                                                                       ManagedObjectId = _virtualMachine.ManagedObjectId,
                                                                                       Name = _virtualMachine.Name,
                                                                                       Hostname = _virtualMachine.Hostname,
                                                                                       IsRunning = _virtualMachine.IsRunning.ToString().ToUpper(),
                                                                                       PowerState = _virtualMachine.PowerState,
                                                                                       InstanceUuid = _virtualMachine.InstanceUuid,
                                                                                       DiskPath = virtualMachineDisk.Path,
                                                                                       OperatingSystem = _virtualMachine.OperatingSystem,
                                                                                       CapacityMib = (long) UnitConverter.ConvertStorageSizeUnit(
                                                                                                         virtualMachineDisk.CapacityBytes,
                                                                                                         StorageSizeUnit.Bytes,
                                                                                                         StorageSizeUnit.MiB,
                                                                                                         2),
                                                                                       UsedCapacityMib = (long) UnitConverter.ConvertStorageSizeUnit(
                                                                                                             virtualMachineDisk.CapacityBytes -
                                                                                                             virtualMachineDisk.FreeSpaceBytes,
                                                                                                             StorageSizeUnit.Bytes,
                                                                                                             StorageSizeUnit.MiB, 2),
                                                                                       FreeCapacityMib = (long) UnitConverter.ConvertStorageSizeUnit(
                                                                                                             virtualMachineDisk.FreeSpaceBytes,
                                                                                                             StorageSizeUnit.Bytes,
                                                                                                             StorageSizeUnit.MiB,
                                                                                                             2),
                                                                                   }).ToList();

            // The null-conditional Select gives null when GuestDisks is null, and that case is
            // turned into an empty list here.
            return results ?? (new List<ExcelGen.Model.vCenter.VirtualMachineDiskRow>());
        }

        /// <summary>
        /// Flattens the addresses of all guest networks in their listed order, then optionally
        /// regroups them and removes link-local entries; either option can be switched off by a
        /// caller.
        /// </summary>
        public List<string> GetIpAddressList(bool ipv4First = true, bool ignoreLinkLocalAddresses = true)
        {
            // Networks whose address list is null add nothing, and null entries inside a list are
            // skipped, so later string calls never see null.
            var result = _virtualMachine.GuestNetworks?.SelectMany(network => network.IpAddresses?.Where(ipAddress => ipAddress != null) ??
                                                                              new List<string>(), (network, ipAddress) => ipAddress).ToList();

            // Covers a null GuestNetworks collection, so the method always returns a list.
            if (result == null)
                result = new List<string>();

            // Regrouping is also a filter: an entry stays only if it has a dot and does not end in
            // ".0", or if it has a colon, so anything matching neither is dropped; each group
            // keeps its original order.
            if (ipv4First)
            {
                // Both queries are deferred but were given the original list as their source, so
                // reassigning result below does not change what they read when ToList and AddRange
                // enumerate them.
                var ipVer4Addresses = result.Where(ipAddress => ipAddress.Contains(".") && !ipAddress.EndsWith(".0"));
                var ipVer6Addresses = result.Where(ipAddress => ipAddress.Contains(":"));

                result = ipVer4Addresses.ToList();
                result.AddRange(ipVer6Addresses);
            }

            if (ignoreLinkLocalAddresses)
                result = result.Where(ipAddress => !ipAddress.ToLower().StartsWith("fe80")).ToList();

            return result;
        }
    }
}
