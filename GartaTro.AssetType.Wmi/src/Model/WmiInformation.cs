/*
 * Holds the data collected for one asset instance: its instance and session identity, host and
 * user, and one property per gathered WMI class. Single-instance classes are objects and
 * multi-instance classes are arrays. VM and cluster detail hang off VmInfo and ClusterInformation.
 * IsVirtualMachine joins ComputerSystem's Model and Manufacturer with a space and runs a
 * case-insensitive substring search. A model of "Virtual Machine" therefore matches "Virtual". A
 * null ComputerSystem yields a lone space, which matches none of the patterns, so the result is
 * false.
 */
using System;
using System.Linq;
namespace GartaTro.AssetType.Wmi.DataModel
{
    public class WmiInformation
    {
        public string InstanceId { get; set; }
        public string AssetTypeId { get; set; }
        public string AssetTypeName { get; set; }
        public string InstanceSessionId { get; set; }
        public DateTime InstanceCreationTimestamp { get; set; }

        public string Host { get; set; }
        public string User { get; set; }

        public string SerialNumber { get; set; }

        public WmiOperatingsystem OperatingSystem { get; set; }

        public WmiComputerSystemProduct ComputerSystemProduct { get; set; }
        public WmiComputerSystem ComputerSystem { get; set; }

        public WmiInstalledApp[] InstalledApps { get; set; }

        public WmiProcessor[] Processor { get; set; }
        public WmiPhysicalMedia[] PhysicalMedia { get; set; }


        public WmiDiskdrive[] DiskDrive { get; set; }
        public WmiDiskDrivePhysicalMedia[] DiskDrivePhysicalMedia { get; set; }
        public WmiLogicaldisk[] LogicalDisk { get; set; }

        public WmiLogicalDiskToPartition[] LogicalDiskToPartition { get; set; }

        public WmiPerfformattedDataPowermeterCounter[] PerfFormattedData_PowerMeterCounter_PowerMeter { get; set; }

        public WmiNetworkAdapterConfiguration[] NetworkAdapterConfiguration { get; set; }
        public WmiNetworkadapter[] NetworkAdapter { get; set; }
        public WmiVideoController[] VideoController { get; set; }

        public WmiWindowsStorage[] WindowsStorage { get; set; }

        public WmiVmInformation VmInfo { get; set; }

        public WmiClusterInformation ClusterInformation { get; set; }

        /// <summary>
        /// True when the computer system names a virtual platform as its model or maker.
        /// </summary>
        public bool IsVirtualMachine => new[] { "Virtual", "VMware", "KVM", "QEMU", "Xen", "innotek", "Bochs" }
            .Any(p => $"{ComputerSystem?.Model} {ComputerSystem?.Manufacturer}".IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0);
    }
}
