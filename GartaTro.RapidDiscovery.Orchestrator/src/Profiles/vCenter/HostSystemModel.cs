/*
 * Turns one virtualization host into report rows: a single summary row of hardware, network and
 * status details, and one row per physical disk. Both methods only read the host passed to the
 * constructor, so they can be called in any order.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.Profiles.vCenter
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Collector.Common.Enum;
    using Collector.Common.Helper;
    using ExcelGen.Model.vCenter;
    using vSphere.Client.DomainObjects;
    using System.Collections.Generic;

    /// <summary>
    /// For mapping a Host System model object into ExcelGen DataSourceItems
    /// </summary>
    public class HostSystemModel
    {
        private readonly HostSystem _hostSystem;
        /// <summary>
        /// Hertz per gigahertz, used to scale the CPU clock figures.
        /// </summary>
        private const double OneGhz = 1000000000;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostSystemModel" /> class.
        /// </summary>
        public HostSystemModel(HostSystem hostSystem)
        {
            _hostSystem = hostSystem;
        }

        /// <summary>
        /// Gets data prepared for ExcelGen about the host system.
        /// </summary>
        /// <returns>A single HostSystemRow object</returns>
        public HostSystemRow GetHostSystemDataSourceItem()
        {
            // The CPU description falls back to empty, and the other CPU cells fall back to zero
            // when CpuInfo is absent. NetClockSpeedGhz is the per-core clock multiplied by the core count,
            // scaled by OneGhz and rounded to two places. The three IPv4 cells take the first
            // three addresses in order, so a host with two addresses gets an empty third cell.
            // Memory is converted from bytes to KiB without rounding.
            var hostSystemRow = new HostSystemRow
            {
                Hostname = _hostSystem.Name,
                OperatingSystem = _hostSystem.OperatingSystem,
                Manufacturer = _hostSystem.Manufacturer,
                Model = _hostSystem.Model,
                SerialNumber = _hostSystem.SerialNumber,

                CpuSocketCount = _hostSystem.CpuInfo?.Packages ?? 0,
                CpuCoreCount = _hostSystem.CpuInfo?.Cores ?? 0,
                CpuDescription = _hostSystem.CpuInfo?.Description ?? string.Empty,
                CpuClockSpeedGhz = Math.Round((_hostSystem.CpuInfo?.Hz ?? 0) / OneGhz, 2),
                CpuThreads = _hostSystem.CpuInfo?.Threads ?? 0,
                MemoryKib = UnitConverter.ConvertStorageSizeUnit(
                    _hostSystem.MemoryBytes,
                    StorageSizeUnit.Bytes,
                    StorageSizeUnit.KiB),
                NicCount = _hostSystem.PhysicalNetworkAdapters?.Count ?? 0,
                NetClockSpeedGhz = Math.Round((_hostSystem.CpuInfo?.Hz ?? 0) *
                    (_hostSystem.CpuInfo?.Cores ?? 0) / OneGhz, 2),
                Ipv4Address1 = _hostSystem.IpAddresses?.Count > 0
                    ? _hostSystem.IpAddresses[0].Ipv4Address : string.Empty,
                Ipv4Address2 = _hostSystem.IpAddresses?.Count > 1
                    ? _hostSystem.IpAddresses[1].Ipv4Address : string.Empty,
                Ipv4Address3 = _hostSystem.IpAddresses?.Count > 2
                    ? _hostSystem.IpAddresses[2].Ipv4Address : string.Empty,

                // The time the host was last booted
                BootTime = _hostSystem.BootTime.ToString(CultureInfo.InvariantCulture),

                // Configuration Status like Green, Red, Yellow meaning the overall status of the host system
                ConfigStatus = _hostSystem.ConfigurationStatus,

                HbaCount = _hostSystem.HostBusAdapterCount,

                GuestVirtualMachineCount = _hostSystem.VirtualMachineManagedIds?.Count() ?? 0
            };

            // The same row instance is not cached, so each call builds a new one.
            return hostSystemRow;
        }

        /// <summary>
        /// Gets data prepared for ExcelGen about the host system in a list.  We
        /// have to save them in a list because an outside process is going to
        /// clear the data that we have after the file is written.
        /// </summary>
        /// <returns>Returns a list of HostDiskRow objects from the host system.</returns>
        public List<HostDiskRow> GetHostDisksDataSourceItem()
        {
            var hostDiskRows = new List<HostDiskRow>();
            // Only LUNs whose type is exactly "disk" are kept, which is case-sensitive. A null LUN
            // collection yields no rows instead of an error.
            var scsiLuns = _hostSystem.ScsiLun?.Where(scsiLun => scsiLun.LunType == "disk")
                               ?? new List<ScsiLun>();
            foreach (var scsiLun in scsiLuns)
            {
                // Capacity is blocks times block size in bytes, converted to MiB and truncated by
                // the cast. For example, 1953525168 blocks of 512 bytes gives 1000204886016 bytes,
                // which is about 953869.7 MiB and is stored as 953869. A null IsSsd stays null,
                // and true becomes "TRUE".
                hostDiskRows.Add(
                    new HostDiskRow
                    {
                        HostSystemName = _hostSystem.Name,
                        Name = scsiLun.DisplayName,
                        Model = scsiLun.Model,
                        Vendor = scsiLun.Vendor,
                        CapacityMib = (long) UnitConverter.ConvertStorageSizeUnit(
                            scsiLun.BlocksCount * scsiLun.BlocksSize,
                            StorageSizeUnit.Bytes,
                            StorageSizeUnit.MiB),
                        IsSsd = scsiLun.IsSsd?.ToString().ToUpper()
                    });
            }

            // The rows are copied into a concrete list here, so later changes to the host's LUN
            // collection do not alter them.
            return hostDiskRows;
        }
    }
}
