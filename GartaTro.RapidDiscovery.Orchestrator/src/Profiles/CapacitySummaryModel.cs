/*
 * Takes the discovered devices and the per-source storage rows once, at construction, and turns
 * them into a fixed sequence of title and value rows in one call to GetCapacitySummaryEntries.
 * That method first derives helper data: host names with guest-level disk data, successfully
 * scanned addresses, a physical and virtual split made by matching host names against the device
 * list, deduplicated hypervisor host rows, and the virtual machines not already covered by a guest
 * scan. Each capacity row then converts every source's sum from its own unit into TiB or TB and
 * adds the parts. CreateRow wraps each title and optional number in a numeric spreadsheet cell.
 */
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;
using GartaTro.ExcelGeneration.Models;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model;
using GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.vCenter;
using System;
using System.Collections.Generic;
using System.Linq;
using HostDeviceRow = GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.vCenter.HostDeviceRow;

namespace GartaTro.RapidDiscovery.Orchestrator.Profiles
{
    /// <summary>
    /// Keeps the inputs as given, without copying them. Each sequence is enumerated again by every
    /// query that uses it, several times per call.
    /// </summary>
    public class CapacitySummaryModel
    {
        /// <summary>
        /// Every target passed in. It gives the target count, the vCenter appliance addresses and,
        /// by host name, the physical or virtual classification of guest disks.
        /// </summary>
        readonly RapidDiscoveryDevice[] _devices;
        readonly IEnumerable<DetailDeviceLinuxFileSystems> _linuxFileSystems;
        /// <summary>
        /// May hold the same host more than once; it is only ever used after the deduplication in
        /// GetCapacitySummaryEntries.
        /// </summary>
        readonly IEnumerable<HostDeviceRow> _vCenterHostDevices;
        readonly IEnumerable<VirtualMachineRow> _vCenterVirtualMachines;
        readonly IEnumerable<DetailDeviceWindowsLogicalDisks> _windowsLogicalDisks;

        /// <summary>
        /// Stores the references only. All five are enumerated by GetCapacitySummaryEntries, so
        /// none may be null when it runs.
        /// </summary>
        public CapacitySummaryModel(RapidDiscoveryDevice[] devices, IEnumerable<DetailDeviceLinuxFileSystems> linuxFileSystems, IEnumerable<DetailDeviceWindowsLogicalDisks> windowsLogicalDisks, IEnumerable<HostDeviceRow> vCenterHostDevices, IEnumerable<VirtualMachineRow> vCenterVirtualMachines)
        {
            _devices = devices;
            _linuxFileSystems = linuxFileSystems;
            _windowsLogicalDisks = windowsLogicalDisks;
            _vCenterHostDevices = vCenterHostDevices;
            _vCenterVirtualMachines = vCenterVirtualMachines;
        }

        /// <summary>
        /// Builds a new list on each call, in a fixed order: blank, note, blank, provisioned TiB
        /// and TB, blank, used TiB and TB, blank, used physical and virtual, blank, provisioned
        /// physical and virtual, blank, then the two counts.
        /// </summary>
        public IEnumerable<ExcelDetailsRow> GetCapacitySummaryEntries()
        {
            List<ExcelDetailsRow> rows = new List<ExcelDetailsRow>();

            // Host names that have Linux or Windows disk data. They are matched only through the
            // case-insensitive Any calls when filtering virtual machines, not through set lookup.
            HashSet<string> sshHostNames = new HashSet<string>(_linuxFileSystems.Select(fileSystem => fileSystem.HostName));
            HashSet<string> wmiHostNames = new HashSet<string>(_windowsLogicalDisks.Select(logicalDisk => logicalDisk.HostName));

            // Addresses of devices with at least one successful scan of any kind. The set drops
            // duplicates, and blank or whitespace-only addresses are removed afterwards.
            List<string> scannedDevicesIpAddresses = new HashSet<string>(_devices
                .Where(device => device.InventoryDataCollections.Values.Any(scan => scan.ScanStatus == RapidDiscoveryScanStatus.Success))
                .Select(device => device.IpAddress)).Where(ipAddress => { return !string.IsNullOrWhiteSpace(ipAddress); }).ToList();
            // Devices that have a vCenter collection entry, whatever its scan status. The query is
            // lazy and runs again for each address tested below.
            IEnumerable<string> vCenterAppliancesIpAddresses = _devices
                .Where(device => device.InventoryDataCollections.ContainsKey(Language.RapidDiscoveryOrchestrator_VCenter))
                .Select(device => device.IpAddress);

            // A virtual machine whose address equals a vCenter appliance's address is therefore
            // not dropped from the vCenter figures on account of that address alone.
            IEnumerable<string> scannedDevicesIpAddressesWithoutVCenterAppliance = scannedDevicesIpAddresses.Where(ipAddress => { return vCenterAppliancesIpAddresses.All(vCenterIpAddress => { return vCenterIpAddress != ipAddress; }); });
            // Host names match case-sensitively here. A disk whose host matches no device with
            // IsVirtualMachine set to true or false falls into neither list, so physical plus
            // virtual can be less than the totals. A host name shared by a virtual and a physical
            // device puts its disks in both lists.
            List<DetailDeviceWindowsLogicalDisks> windowsVirtualDevices = _windowsLogicalDisks.Where(windowsLogicalDisk => _devices.Any(device => device.HostName == windowsLogicalDisk.HostName && device.IsVirtualMachine == true)).ToList();
            List<DetailDeviceWindowsLogicalDisks> windowsPhysicalDevices = _windowsLogicalDisks.Where(windowsLogicalDisk => _devices.Any(device => device.HostName == windowsLogicalDisk.HostName && device.IsVirtualMachine == false)).ToList();
            List<DetailDeviceLinuxFileSystems> linuxPhysicalDevices = _linuxFileSystems.Where(linuxFileSystem => _devices.Any(device => device.HostName == linuxFileSystem.HostName && device.IsVirtualMachine == false)).ToList();
            List<DetailDeviceLinuxFileSystems> linuxVirtualDevices = _linuxFileSystems.Where(linuxFileSystem => _devices.Any(device => device.HostName == linuxFileSystem.HostName && device.IsVirtualMachine == true)).ToList();

            // Collapses host rows that agree on name, used and total capacity. For example, two
            // rows for one host with 500 and 480 GiB used stay as two rows and are both summed.
            List<HostDeviceRow> distinctHostDevices = _vCenterHostDevices.GroupBy(device => new { device.Name, device.UsedCapacityGib, device.CapacityGib }).Select(group => group.First()).ToList();
            // Keeps only the virtual machines whose Name and Hostname match no SSH or WMI host
            // name, ignoring case, and whose IpAddress1 is not a scanned non-appliance address.
            // Their storage comes from vCenter guest disk figures, so a machine already measured
            // from inside is not counted twice. The address test is an exact comparison.
            List<VirtualMachineRow> vCenterVirtualMachines = _vCenterVirtualMachines.Where(vCenterVirtualMachine => !sshHostNames.Any(name => name.Equals(vCenterVirtualMachine.Hostname, StringComparison.InvariantCultureIgnoreCase)) && !sshHostNames.Any(name => name.Equals(vCenterVirtualMachine.Name, StringComparison.InvariantCultureIgnoreCase)) && !wmiHostNames.Any(name => name.Equals(vCenterVirtualMachine.Name, StringComparison.InvariantCultureIgnoreCase)) && !wmiHostNames.Any(name => name.Equals(vCenterVirtualMachine.Hostname, StringComparison.InvariantCultureIgnoreCase)) && !scannedDevicesIpAddressesWithoutVCenterAppliance.Any(ipAddress => { return ipAddress.Equals(vCenterVirtualMachine.IpAddress1); })).ToList();

            rows.Add(CreateRow(string.Empty));
            rows.Add(CreateRow("Capacities are based on the data returned by the filesystems"));
            rows.Add(CreateRow(string.Empty));

            // Adds four sources: all Linux file systems, all Windows disks, deduplicated
            // hypervisor hosts and the remaining virtual machines. Each part is converted to TiB
            // on its own before the parts are added. Linux and virtual machine figures are widened
            // to long before summing.
            rows.Add(CreateRow("Total Provisioned Capacity TiBs", UnitConverter.ConvertStorageSizeUnit(_linuxFileSystems.Sum(linuxFileSystem => ((long)linuxFileSystem.SizeKib)), StorageSizeUnit.Kilobytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(_windowsLogicalDisks.Sum(windowsLogicalDisk => (windowsLogicalDisk.SizeBytes)), StorageSizeUnit.Bytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(distinctHostDevices.Sum(device => (device.CapacityGib)), StorageSizeUnit.Gibibytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(vCenterVirtualMachines.Sum(virtualMachine => ((long)virtualMachine.GuestDisksCapacityMib)), StorageSizeUnit.Mebibytes,
                StorageSizeUnit.Tebibytes, 2), 9));


            // Uses the same sources and filters as the TiB row, so the two rows differ only in the
            // target unit.
            rows.Add(CreateRow("Total Provisioned Capacity TBs", UnitConverter.ConvertStorageSizeUnit(_linuxFileSystems.Sum(linuxFileSystem => ((long)linuxFileSystem.SizeKib)), StorageSizeUnit.Kilobytes,
               StorageSizeUnit.Terabytes, 2) + UnitConverter.ConvertStorageSizeUnit(_windowsLogicalDisks.Sum(windowsLogicalDisk => (windowsLogicalDisk.SizeBytes)), StorageSizeUnit.Bytes,
                StorageSizeUnit.Terabytes, 2) + UnitConverter.ConvertStorageSizeUnit(distinctHostDevices.Sum(device => (device.CapacityGib)), StorageSizeUnit.Gibibytes,
                StorageSizeUnit.Terabytes, 2) + UnitConverter.ConvertStorageSizeUnit(vCenterVirtualMachines.Sum(virtualMachine => ((long)virtualMachine.GuestDisksCapacityMib)), StorageSizeUnit.Mebibytes,
                StorageSizeUnit.Terabytes, 2), 9));

            rows.Add(CreateRow(string.Empty));

            // Mirrors the provisioned TiB row but sums the used figures; virtual machines
            // contribute their guest disk used MiB.
            rows.Add(CreateRow("Total Used Capacity TiBs", UnitConverter.ConvertStorageSizeUnit(_linuxFileSystems.Sum(linuxFileSystem => ((long)linuxFileSystem.UsedKib)), StorageSizeUnit.Kilobytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(_windowsLogicalDisks.Sum(windowsLogicalDisk => (windowsLogicalDisk.UsedBytes)), StorageSizeUnit.Bytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(distinctHostDevices.Sum(device => (device.UsedCapacityGib)), StorageSizeUnit.Gibibytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(vCenterVirtualMachines.Sum(virtualMachine => ((long)virtualMachine.GuestDisksUsedMib)), StorageSizeUnit.Mebibytes,
                StorageSizeUnit.Tebibytes, 2), 9));


            rows.Add(CreateRow("Total Used Capacity TBs", UnitConverter.ConvertStorageSizeUnit(_linuxFileSystems.Sum(linuxFileSystem => ((long)linuxFileSystem.UsedKib)), StorageSizeUnit.Kilobytes,
                StorageSizeUnit.Terabytes, 2) + UnitConverter.ConvertStorageSizeUnit(_windowsLogicalDisks.Sum(windowsLogicalDisk => (windowsLogicalDisk.UsedBytes)), StorageSizeUnit.Bytes,
                StorageSizeUnit.Terabytes, 2) + UnitConverter.ConvertStorageSizeUnit(distinctHostDevices.Sum(device => (device.UsedCapacityGib)), StorageSizeUnit.Gibibytes,
                StorageSizeUnit.Terabytes, 2) + UnitConverter.ConvertStorageSizeUnit(vCenterVirtualMachines.Sum(virtualMachine => ((long)virtualMachine.GuestDisksUsedMib)), StorageSizeUnit.Mebibytes,
                StorageSizeUnit.Terabytes, 2), 9));

            rows.Add(CreateRow(string.Empty));

            // Physical means Linux and Windows disks on devices flagged non-virtual, plus every
            // deduplicated hypervisor host. vCenter virtual machines never enter this row.
            rows.Add(CreateRow("Used Physical Capacity TiBs", UnitConverter.ConvertStorageSizeUnit(linuxPhysicalDevices.Sum(linuxPhysicalDevice => ((long)linuxPhysicalDevice.UsedKib)), StorageSizeUnit.Kilobytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(windowsPhysicalDevices.Sum(windowsPhysicalDevice => (windowsPhysicalDevice.UsedBytes)), StorageSizeUnit.Bytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(distinctHostDevices.Sum(device => (device.UsedCapacityGib)), StorageSizeUnit.Gibibytes,
                StorageSizeUnit.Tebibytes, 2), 9));

            // Virtual means guest disks on devices flagged virtual, plus the remaining vCenter
            // virtual machines. Hypervisor hosts never enter this row.
            rows.Add(CreateRow("Used Virtual Capacity TiBs", UnitConverter.ConvertStorageSizeUnit(linuxVirtualDevices.Sum(linuxVirtualDevice => ((long)linuxVirtualDevice.UsedKib)), StorageSizeUnit.Kilobytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(windowsVirtualDevices.Sum(windowsVirtualDevice => (windowsVirtualDevice.UsedBytes)), StorageSizeUnit.Bytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(vCenterVirtualMachines.Sum(virtualMachine => ((long)virtualMachine.GuestDisksUsedMib)), StorageSizeUnit.Mebibytes,
                StorageSizeUnit.Tebibytes, 2), 9));

            rows.Add(CreateRow(string.Empty));

            // Provisioned counterpart of the used physical row, built from the same three sources.
            rows.Add(CreateRow("Provisioned Physical Capacity TiBs", UnitConverter.ConvertStorageSizeUnit(linuxPhysicalDevices.Sum(linuxPhysicalDevice => ((long)linuxPhysicalDevice.SizeKib)), StorageSizeUnit.Kilobytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(windowsPhysicalDevices.Sum(windowsPhysicalDevice => (windowsPhysicalDevice.SizeBytes)), StorageSizeUnit.Bytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(distinctHostDevices.Sum(device => (device.CapacityGib)), StorageSizeUnit.Gibibytes,
                StorageSizeUnit.Tebibytes, 2), 9));

            // Provisioned counterpart of the used virtual row, built from the same three sources.
            rows.Add(CreateRow("Provisioned Virtual Capacity TiBs", UnitConverter.ConvertStorageSizeUnit(linuxVirtualDevices.Sum(linuxVirtualDevice => ((long)linuxVirtualDevice.SizeKib)), StorageSizeUnit.Kilobytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(windowsVirtualDevices.Sum(windowsVirtualDevice => (windowsVirtualDevice.SizeBytes)), StorageSizeUnit.Bytes,
                StorageSizeUnit.Tebibytes, 2) + UnitConverter.ConvertStorageSizeUnit(vCenterVirtualMachines.Sum(virtualMachine => ((long)virtualMachine.GuestDisksCapacityMib)), StorageSizeUnit.Mebibytes,
                StorageSizeUnit.Tebibytes, 2), 9));


            rows.Add(CreateRow(string.Empty));

            // Counts every device passed in, scanned or not.
            rows.Add(CreateRow("No. Targets", _devices.Count(), 16));
            // Adds distinct Linux host names, distinct Windows host names, distinct HostSystemName
            // values of the deduplicated hosts and the remaining virtual machines. Distinct is
            // case-sensitive, and a host with both Linux and Windows data counts twice. Example:
            // Linux hosts a, a and b, Windows host c, one host system and two virtual machines
            // give 2 + 1 + 1 + 2 = 6.
            rows.Add(CreateRow("No. Targets with Capacity Info", _linuxFileSystems.Select(linuxFileSystem => linuxFileSystem.HostName).Distinct().Count() + _windowsLogicalDisks.Select(windowsLogicalDisk => windowsLogicalDisk.HostName).Distinct().Count() + distinctHostDevices.Select(hostDevice => hostDevice.HostSystemName).Distinct().Count() + vCenterVirtualMachines.Count(), 16));

            return rows;
        }

        /// <summary>
        /// Without a value, the nullable's ToString gives an empty string, so title-only and blank
        /// rows still get a cell typed Number with empty text. Counts reach here as double through
        /// implicit conversion.
        /// </summary>
        private static ExcelDetailsRow CreateRow(string title, double? value = null, uint? defaultStyleIndex = null)
        {
            // StyleIndex stays null unless a style index is passed, which only the capacity and
            // count rows do.
            return new ExcelDetailsRow
            {
                Title = title,
                Value = new DocumentFormat.OpenXml.Spreadsheet.Cell
                {
                    CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(value.ToString()),
                    DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.Number,
                    StyleIndex = defaultStyleIndex.HasValue ? (DocumentFormat.OpenXml.UInt32Value)defaultStyleIndex.Value : null
                }
            };
        }
    }
}
