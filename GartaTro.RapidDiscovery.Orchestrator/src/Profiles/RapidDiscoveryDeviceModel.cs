/*
 * Builds one report row per discovered device, turning each device's nullable fields into cells.
 * Missing text values become empty strings, while CPU and memory cells stay null when no usable
 * figure exists. Rows are produced lazily by a LINQ projection, so they are built only when the
 * caller enumerates them.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.Profiles
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Collector.Common.Enum;
    using Collector.Common.Helper;
    using Common;
    using ExcelGen.Model;

    /// <summary>
    /// This class is a model for a rapid discovery device.
    /// </summary>
    public class RapidDiscoveryDeviceModel
    {
        /// <summary>
        /// Gets the rapid discovery devices.
        /// </summary>
        /// <param name="devices">The devices.</param>
        /// <returns>IEnumerable&lt;SheetDiscoveredRow&gt;.</returns>
        public IEnumerable<SheetDiscoveredRow> GetRapidDiscoveryDevices(
            RapidDiscoveryDevice[] devices)
        {
            // Each Select pass builds fresh rows. The status text is a format string, looked up
            // from the scan status, with the source filled in; it is empty when there is no status
            // or no source. The memory cell converts bytes to GiB and rounds, so 17179869184 bytes
            // gives 16, and zero or missing memory gives null. The virtual machine flag is shown
            // only when the status is non-zero and all its bits lie within Complete. A true value
            // becomes "TRUE".
            return devices.Select(device => new SheetDiscoveredRow
            {
                HostName = device.HostName ?? string.Empty,
                UserName = device.CredentialId?.Substring(0, device.CredentialId.IndexOf(':'))
                         ?? string.Empty,
                IpAddress = device.IpAddress ?? string.Empty,
                SerialNumber = device.SerialNumber ?? string.Empty,
                Uuid = device.Uuid ?? string.Empty,
                OverallStatus = device.Status?.Status
                          != null
                          && !string.IsNullOrEmpty(device.Source)
                    ? string.Format(
                        RapidDiscoveryScanStatusHelper.GetStatusText(
                            device.Status.Status), // Scan Status has extension that returns user friendly message
                        device.Source)
                    : string.Empty,
                StatusInformation = device.Status?.StatusMessage ?? string.Empty,
                Source = device.Source ?? string.Empty,
                Timestamp =
                              device
                             .Status
                            ?.StatusTimeStamp
                             .ToString(CultureInfo.InvariantCulture)
                         ?? string.Empty,
                Vendor = device.Vendor ?? string.Empty,
                Model = device.Model ?? string.Empty,
                OperatingSystem = device.OperatingSystemName ?? string.Empty,
                Domain = device.Domain ?? string.Empty,
                ActiveDirectoryName = device.ActiveDirectoryName ?? string.Empty,
                ActiveDirectoryPath = device.ActiveDirectoryPath ?? string.Empty,
                CpuSockets = device.CpuInformation?.Sockets > 0
                    ? device.CpuInformation.Sockets
                    : null,
                CpuCores = device.CpuInformation?.CpuCores,
                CpuGhz = device.CpuInformation?.CpuMhz > 0
                    ? System.Math.Round(device.CpuInformation.CpuMhz.Value / 1000, 2)
                    : null,
                CpuDescription = device.CpuInformation == null ? null : device.CpuInformation.ModelName ?? string.Empty,
                ProvisionedMemoryGib = device.MemoryInformation?.TotalMemory > 0
                    ? (ulong?)System.Math.Round(
                        UnitConverter.ConvertStorageSizeUnit((double)device.MemoryInformation.TotalMemory,
                            StorageSizeUnit.Bytes,
                            StorageSizeUnit.Gibibyte))
                    : null,
                IsVirtualMachine = device.IsVirtualMachine.HasValue
                               && device.Status.Status
                               != 0
                               && RapidDiscoveryScanStatus.Complete
                                   .HasFlag(device.Status.Status)
                    ? device.IsVirtualMachine.ToString()
                        .ToUpper()
                    : string.Empty
            });
        }
    }
}
