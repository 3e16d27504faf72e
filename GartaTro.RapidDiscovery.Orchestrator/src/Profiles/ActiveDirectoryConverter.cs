/*
 * Converts an Active Directory computer record into a new RapidDiscoveryDevice for AutoMapper,
 * stamping the current UTC time and deriving the host name, OS category and scan status.
 */
using AutoMapper;
using GartaTro.AssetType.DiscoveryActiveDirectory;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.Profiles
{
    public class ActiveDirectoryConverter : ITypeConverter<ComputerRecord, RapidDiscoveryDevice>
    {
        public RapidDiscoveryDevice Convert(ComputerRecord source, RapidDiscoveryDevice destination, ResolutionContext context)
        {
            // The passed destination is ignored. HostName falls back to ComputerName when
            // DnsHostname is null. A null OperatingSystem counts as Windows; otherwise a
            // case-sensitive "Windows" match decides, so "Ubuntu 20.04" yields Linux. Status is
            // NotScanned without an IP address, otherwise Complete or FailedToConnect depending on
            // PingSucceeded.
            destination = new RapidDiscoveryDevice()
            {
                IpAddress = source.IpAddress,
                HostName = source.DnsHostname ?? source.ComputerName,
                PhysicalAddress = source.PhysicalAddress,
                Vendor = source.Vendor,
                OperatingSystemCategory = (source.OperatingSystem?.Contains("Windows") ?? true) ? "Windows" : "Linux",
                OperatingSystemName = source.OperatingSystem,
                ScanTimeStamp = DateTime.UtcNow,
                Source = "Active Directory",
                ActiveDirectoryPath = source.AdsPath,
                ActiveDirectoryName = source.ComputerName,
                IsOperatingSystemInferred = false,
                Status = new RapidDiscoveryDeviceStatus(source.IpAddress == null ? RapidDiscoveryScanStatus.NotScanned : source.PingSucceeded ? RapidDiscoveryScanStatus.Complete : RapidDiscoveryScanStatus.FailedToConnect)
            };

            return destination;
        }
    }
}
