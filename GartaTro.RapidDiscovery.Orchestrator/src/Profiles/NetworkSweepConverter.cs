/*
 * Converts a network-sweep result into a new RapidDiscoveryDevice for AutoMapper, turning the ping
 * outcome into a scan status and marking the operating system as inferred from the detected asset
 * type.
 */
using AutoMapper;
using GartaTro.AssetType.DiscoveryNetworkSweep.Models;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using System;
using System.Net.NetworkInformation;

namespace GartaTro.RapidDiscovery.Orchestrator.Profiles
{
    public class NetworkSweepConverter : ITypeConverter<DiscoverData, RapidDiscoveryDevice>
    {
        public RapidDiscoveryDevice Convert(DiscoverData source, RapidDiscoveryDevice destination, ResolutionContext context)
        {
            // Success gives Complete, BadDestination gives NotScanned, and every other IPStatus,
            // such as TimedOut, gives FailedToConnect.
            var status = source.IpStatus == IPStatus.Success ? RapidDiscoveryScanStatus.Complete : source.IpStatus == IPStatus.BadDestination ? RapidDiscoveryScanStatus.NotScanned : RapidDiscoveryScanStatus.FailedToConnect;

            // The passed destination is ignored. A null IpAddress stays null. OperatingSystemName
            // is empty when AssetType is null or empty, otherwise it is the localized OS-detected
            // text formatted with the asset type.
            destination = new RapidDiscoveryDevice
            {
                IpAddress = source.IpAddress?.ToString(),
                HostName = source.Hostname,
                OperatingSystemCategory = source.AssetType,
                OperatingSystemName = string.IsNullOrEmpty(source.AssetType) ? string.Empty : string.Format(Language.RapidDiscoveryOrchestrator_OsDetected, source.AssetType),
                ScanTimeStamp = DateTime.UtcNow,
                Source = "Network Scan",
                Vendor = source.Vendor,
                PhysicalAddress = source.MACAddressString,
                IsOperatingSystemInferred = true,
                Status = new RapidDiscoveryDeviceStatus()
                {
                    Status = status,
                    StatusMessage = source.IpStatusMessage
                }
            };

            return destination;
        }
    }
}
