/*
 * Builds a HostSystem record from a host's configuration, hardware, summary, runtime and VM list,
 * then fills its storage, network and graphics collections in separate passes. Storage devices go
 * through the injected SCSI LUN translator and gain SSD and block capacity details when the device
 * is a disk. Physical network adapters are matched to PCI devices for naming and vendor, and
 * graphics entries are copied field for field. The domain comes from the first Active Directory
 * authentication entry that names a joined domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;

namespace GartaTro.vSphere.Client.Translators.Impl
{
    public class HostSystemTranslator: IHostSystemTranslator
    {
        private readonly IScsiLunTranslator _scsiLunTranslator;

        public HostSystemTranslator(IScsiLunTranslator scsiLunTranslator)
        {
            _scsiLunTranslator = scsiLunTranslator;
        }

        /// <summary>
        /// configInfo, hardwareInfo, summaryInfo, runtimeInfo and the VM list are read without null
        /// checks. The network pnic list and the storage device scsiLun list are iterated directly,
        /// whereas vnic and graphicsInfo may be null.
        /// </summary>
        public HostSystem Translate(
            string hostSystemName,
            HostConfigInfo configInfo,
            HostHardwareInfo hardwareInfo,
            HostListSummary summaryInfo,
            ManagedObjectReference[] hostVirtualMachineList,
            HostRuntimeInfo runtimeInfo,
            string configStatus
        )
        {
            // NetworkHostname comes from the stack instance keyed "defaultTcpipStack" and is empty
            // when there is none. SerialNumber falls back to the "ServiceTag" entry among the
            // other identifying info when the vendor serial is null. IpAddresses stays null when
            // the host has no vnic list.
            var hostSystem = new HostSystem
            {
                ManagedObjectId = configInfo.host.Value,
                Name = hostSystemName,
                NetworkHostname = configInfo.network.netStackInstance
                    .FirstOrDefault(netStackInstance => netStackInstance.key == "defaultTcpipStack")
                    ?.dnsConfig.hostName ?? string.Empty,
                ConfigurationStatus = configStatus,
                Domain = TryGetJoinedDomainName(configInfo),
                BootTime = runtimeInfo.bootTime,
                ConnectionState = runtimeInfo.connectionState.ToString(),
                OperatingSystem = configInfo.product.fullName,
                Version = configInfo.product.version,
                Manufacturer = hardwareInfo.systemInfo.vendor,
                Model = hardwareInfo.systemInfo.model,
                SerialNumber = hardwareInfo.systemInfo.serialNumber ?? hardwareInfo.systemInfo?.otherIdentifyingInfo?.FirstOrDefault(otherInfo => otherInfo.identifierType.key == "ServiceTag")?.identifierValue,
                NetworkInterfaceCount = summaryInfo.hardware.numNics,
                HostBusAdapterCount = summaryInfo.hardware.numHBAs,
                MemoryBytes = hardwareInfo.memorySize,
                VirtualMachineManagedIds = hostVirtualMachineList.Select(virtualMachine => virtualMachine.Value),
                CpuInfo = new CpuInfo
                {
                    Description = summaryInfo.hardware.cpuModel,
                    Packages = summaryInfo.hardware.numCpuPkgs,
                    Cores = hardwareInfo.cpuInfo.numCpuCores,
                    Threads = hardwareInfo.cpuInfo.numCpuThreads,
                    Hz = hardwareInfo.cpuInfo.hz,
                },
                IpAddresses = configInfo.network.vnic?.Select(virtualNetworkAdapter =>
                {
                    // Each virtual adapter yields one address record holding its IPv4 address.
                    // When an IPv6 config exists, every IPv6 address is flattened into a list;
                    // otherwise that list is null.
                    return new DomainObjects.IpAddress
                    {
                        Ipv4Address = virtualNetworkAdapter.spec.ip.ipAddress,
                        Ipv6Addresses = virtualNetworkAdapter.spec.ip.ipV6Config?
                            .ipV6Address.SelectMany(address => new[] { address.ipAddress }).ToList(),
                    };
                }).ToList(),
                ScsiLun = new List<DomainObjects.ScsiLun>(),
                Gpus = new List<Gpu>(),
                VsanNodeUuid = configInfo.vsanHostConfig?.clusterInfo?.nodeUuid,
            };

            // All local SCSI devices, these are exhaustive across vSAN and non-vSAN configurations.
            foreach (var scsiLun in configInfo.storageDevice.scsiLun)
            {
                // The shared translator sets only identity and type fields, so non-disk devices
                // keep the SSD and capacity fields unset.
                var lun = _scsiLunTranslator.Translate(scsiLun);

                if (scsiLun is HostScsiDisk scsiDisk)
                {
                    // An SSD value the service did not mark as specified is kept as null rather
                    // than false.
                    lun.IsSsd = scsiDisk.ssdSpecified ? scsiDisk.ssd : null;
                    lun.BlocksCount = scsiDisk.capacity.block;
                    lun.BlocksSize = scsiDisk.capacity.blockSize;
                }

                hostSystem.ScsiLun.Add(lun);
            }

            foreach (var physicalNetworkAdapter in configInfo.network.pnic)
            {
                // The matching PCI device must have class id 512 and an id equal to the adapter's
                // PCI address, ignoring case. When none matches, DeviceName and Vendor stay null
                // but the adapter is still recorded.
                var pci = hardwareInfo.pciDevice?.FirstOrDefault(pci =>
                    pci.classId == 512 && pci.id.Equals(physicalNetworkAdapter.pci, StringComparison.OrdinalIgnoreCase));

                // Adapters without a link speed are left out entirely, so the list holds only
                // adapters reporting a link.
                if (physicalNetworkAdapter.linkSpeed != null)
                {
                    hostSystem.PhysicalNetworkAdapters.Add(
                        new NetworkAdapter()
                        {
                            DeviceName = pci?.deviceName,
                            SpeedMbps = physicalNetworkAdapter.linkSpeed.speedMb,
                            Name = physicalNetworkAdapter.device,
                            Vendor = pci?.vendorName
                        }
                    );
                }
            }

            // A host with no graphics info yields an empty Gpus list.
            foreach (var graphicsInformation in configInfo.graphicsInfo ?? Array.Empty<HostGraphicsInfo>())
            {
                hostSystem.Gpus.Add(
                    new Gpu
                    {
                        DeviceName = graphicsInformation.deviceName,
                        VendorName = graphicsInformation.vendorName,
                        PciId = graphicsInformation.pciId,
                        GraphicsType = graphicsInformation.graphicsType,
                        VgpuMode = graphicsInformation.vgpuMode,
                        MemorySizeInKB = graphicsInformation.memorySizeInKB,
                    }
                );
            }

            return hostSystem;
        }

        /// <summary>
        /// An authentication entry that is not an Active Directory entry, or has no joined domain,
        /// maps to an empty string and is skipped. The result is null when no entry names a domain.
        /// </summary>
        private static string TryGetJoinedDomainName(HostConfigInfo hostConfigInfo)
        {
            return hostConfigInfo.authenticationManagerInfo.authConfig
                .Select(config => (config as HostActiveDirectoryInfo)?.joinedDomain ?? string.Empty)
                .FirstOrDefault(domain => !string.IsNullOrEmpty(domain));
        }
    }
}
