/*
 * Holds the AutoMapper setup that turns sweep results and directory computer records into the
 * common device model. Two custom converters handle those sources, and plain member maps in both
 * directions cover CPU and memory details. Each converter ignores the destination passed in and
 * returns a newly built device stamped with the current UTC time, a fixed source label and an
 * initial scan status worked out from reachability.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.Profiles
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.NetworkInformation;
    using AssetType.Ssh.DataModel;
    using AssetType.DiscoveryActiveDirectory;
    using AssetType.DiscoveryNetworkSweep.Models;
    using AutoMapper;
    using Common;

    /// <summary>
    /// Network Sweep Discovery to map new values of the model.
    /// </summary>
    /// <seealso cref="ITypeConverter{DiscoverData,destination}" />
    public class NetworkSweepConverter :
        ITypeConverter<DiscoverData, RapidDiscoveryDevice>
    {
        /// <summary>
        /// Converts the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="context">The context.</param>
        /// <returns>RapidDiscoveryDevice.</returns>
        public RapidDiscoveryDevice Convert(
            DiscoverData source,
            RapidDiscoveryDevice destination,
            ResolutionContext context)
        {
            // A successful ping marks the device Pending, BadDestination marks it as an address
            // conflict, and every other ping status, including timeouts, counts as Unreachable.
            RapidDiscoveryScanStatus scanStatus =
            source.IpStatus == IPStatus.Success
                ? RapidDiscoveryScanStatus.Pending
                : source.IpStatus == IPStatus.BadDestination
                    ? RapidDiscoveryScanStatus.IpAddressConflict
                    : RapidDiscoveryScanStatus.Unreachable;

            // The operating system is only a guess from the sweep, so IsOperatingSystemInferred is
            // true. The name wraps the asset type in a localized "detected" message, or is empty
            // when there is no asset type. A null address leaves IpAddress null.
            destination = new RapidDiscoveryDevice
            {
                IpAddress = source.IpAddress?.ToString(),
                HostName = source.Hostname,
                OperatingSystemCategory = source.AssetType,
                OperatingSystemName =
                    string.IsNullOrEmpty(source.AssetType)
                        ? string.Empty
                        : string.Format(Language.RapidDiscoveryOrchestrator_OsDetected,
                            source.AssetType),
                ScanTimeStamp = DateTime.UtcNow,
                Source = "Network Scan",
                Vendor = source.Vendor,
                PhysicalAddress = source.MACAddressString,
                IsOperatingSystemInferred = true,
                Status = new RapidDiscoveryDeviceStatus
                {
                    Status = scanStatus,
                    StatusMessage = source.IpStatusMessage
                }
            };
            return destination;
        }
    }

    /// <summary>
    /// Active Directory Discovery to map new values of the model.
    /// </summary>
    /// <seealso cref="ITypeConverter{ComputerRecord,destination}" />
    public class ActiveDirectoryConverter :
        ITypeConverter<ComputerRecord, RapidDiscoveryDevice>
    {
        /// <summary>
        /// Converts the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="context">The context.</param>
        /// <returns>RapidDiscoveryDevice.</returns>
        public RapidDiscoveryDevice Convert(
            ComputerRecord source,
            RapidDiscoveryDevice destination,
            ResolutionContext context)
        {
            // The host name prefers the DNS name and falls back to the computer name. Category
            // matching is case-sensitive: a null OS gives "Windows" through the ?? true, "Windows
            // Server" gives "Windows", and "Ubuntu" or lowercase "windows" gives "Linux". With no
            // IP address the status is IpAddressConflict; otherwise it is Pending or Unreachable
            // by ping result.
            destination = new RapidDiscoveryDevice
            {
                IpAddress = source.IpAddress,
                HostName = source.DnsHostname ?? source.ComputerName,
                PhysicalAddress = source.PhysicalAddress,
                Vendor = source.Vendor,
                OperatingSystemCategory = source.OperatingSystem?.Contains("Windows") ?? true
                    ? "Windows"
                    : "Linux",
                OperatingSystemName = source.OperatingSystem,
                ScanTimeStamp = DateTime.UtcNow,
                Source = "Active Directory",
                ActiveDirectoryPath = source.AdsPath,
                ActiveDirectoryName = source.ComputerName,
                IsOperatingSystemInferred = false,
                Status = new RapidDiscoveryDeviceStatus(
                    source.IpAddress != null
                        ? source.PingSucceeded
                            ? RapidDiscoveryScanStatus.Pending
                            : RapidDiscoveryScanStatus.Unreachable
                        : RapidDiscoveryScanStatus.IpAddressConflict)
            };
            return destination;
        }
    }

    /// <summary>
    /// Mapping profile between models RapidDiscoveryHostObject and SshCpuInfo,
    /// SshMemoryInfo to execute analysis and write a file excel
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MappingProfile : Profile
    {
        /// <summary>
        /// AutoMapper creates the converter types named in ConvertUsing when a mapping runs.
        /// ReverseMap lets CPU and memory details map both ways by matching member names.
        /// </summary>
        public MappingProfile()
        {
            CreateMap<ComputerRecord, RapidDiscoveryDevice>()
                .ConvertUsing<ActiveDirectoryConverter>();

            CreateMap<DiscoverData, RapidDiscoveryDevice>()
                .ConvertUsing<NetworkSweepConverter>();

            CreateMap<RapidDiscoveryMemoryInformation, SshMemoryInfo>()
                .ReverseMap();

            CreateMap<RapidDiscoveryCpuInformation, SshCpuInfo>()
                .ReverseMap();
        }
    }
}
