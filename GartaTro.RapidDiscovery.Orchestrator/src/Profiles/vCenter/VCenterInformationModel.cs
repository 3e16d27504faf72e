/*
 * Converts one collected VCenterInformation snapshot into discovery devices and spreadsheet rows.
 * The constructor keeps the snapshot and sets up two lazily built lookups keyed by host managed
 * object id: one gives a host's cluster names and the other its datacenter name.
 * GenerateRapidDiscoveryDevices reports physical hosts and then virtual machines. When asked, it
 * leaves out the appliance that served as the search root. Each Get…DataSource method reads the
 * same snapshot for one sheet and adds the cluster, datacenter and server version through those
 * shared lookups. Nothing is changed after construction, so the methods can be called in any order
 * and more than once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GartaTro.AssetType.vSphere.Config;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.vCenter;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.RapidDiscovery.Orchestrator.Profiles.vCenter
{
    /// <summary>
    /// Wraps a single snapshot; every public method reads it, and none of them writes to it.
    /// </summary>
    public class VCenterInformationModel
    {
        /// <summary>
        /// Size floor for a SCSI LUN to count as a disk. The comparison is strict, so a LUN of 2048
        /// blocks of 512 bytes, exactly 1048576 bytes, is skipped.
        /// </summary>
        private const long MinimumDiskSizeBytes = 1048576; // 1MiB

        /// <summary>
        /// Snapshot that every query reads; the constructor guarantees it is non-null.
        /// </summary>
        private readonly VCenterInformation _vCenterInformation;
        /// <summary>
        /// Maps a host id to the comma-joined names of every cluster whose host list contains it.
        /// It is built on first use and shared by all row builders.
        /// </summary>
        private readonly Lazy<Dictionary<string, string>> _hostSystemClusterMap;
        /// <summary>
        /// Maps a host id to the name of the first datacenter that holds a datastore mounted on
        /// that host. It is built on first use.
        /// </summary>
        private readonly Lazy<Dictionary<string, string>> _hostSystemDatacenterMap;

        public VCenterInformationModel(VCenterInformation vCenterInformation)
        {
            // Rejects a null snapshot up front so the lazy factories below can dereference it
            // without checks.
            Enforce.NotNull(vCenterInformation, nameof(vCenterInformation));

            _vCenterInformation = vCenterInformation;

            // Each host gets an entry, with an empty string when no cluster lists it, so later
            // indexer lookups by host id succeed for every known host. ToDictionary throws if two
            // hosts share a managed object id. With no hosts, the map is empty.
            _hostSystemClusterMap = new Lazy<Dictionary<string, string>>(() => _vCenterInformation.HostSystems?.ToDictionary(
                    hostSystem => hostSystem.ManagedObjectId,
                    hostSystem => string.Join(", ",
                        _vCenterInformation.ClusterComputeResources?.Where(cluster =>
                            cluster.HostSystemManagedObjectIds.Contains(hostSystem.ManagedObjectId)).Select(
                            cluster => cluster.Name) ?? Array.Empty<string>())) ??
                                                                        new Dictionary<string, string>());

            // Goes from host to the datastores mounted on it, then to the datacenters that contain
            // those datastores, and keeps the first name. A host with no matching datastore or
            // datacenter is still added to the map, but with a null value.
            _hostSystemDatacenterMap = new Lazy<Dictionary<string, string>>(() => _vCenterInformation.HostSystems?.ToDictionary(
                hostSystem => hostSystem.ManagedObjectId,
                hostSystem => _vCenterInformation.Datastores?.Where(datastore =>
                    datastore.DatastoreHostManagedIds.Contains(hostSystem.ManagedObjectId)).SelectMany(datastore =>
                    _vCenterInformation.Datacenters.Where(datacenter =>
                        datacenter.DatastoreManagedObjectIds.Contains(datastore.ManagedObjectId)).Select(datacenter =>
                        datacenter.Name)).FirstOrDefault()) ?? new Dictionary<string, string>());
        }

        /// <summary>
        /// Reads the full product name straight from ServiceContentAboutInfo without a null check.
        /// Every row builder below calls it, so they all require that info to be present.
        /// </summary>
        public string GetVSphereTargetOperatingSystemFullName()
        {
            return _vCenterInformation.ServiceContentAboutInfo.FullName;
        }

        /// <summary>
        /// Null-tolerant variant: returns null when the snapshot or its about-info is missing. For
        /// example, ApiType "VirtualCenter" with version "7.0.3" yields "vCenter 7.0.3", and
        /// "HostAgent" yields an "ESXi" label.
        /// </summary>
        public string TryGetVSphereTargetOperatingSystemShortName()
        {
            if (_vCenterInformation?.ServiceContentAboutInfo == null)
                return null;

            var version = _vCenterInformation.ServiceContentAboutInfo.Version;
            switch (_vCenterInformation.ServiceContentAboutInfo.ApiType)
            {
                case "VirtualCenter":
                    return $"vCenter {version}";
                case "HostAgent":
                    return $"ESXi {version}";
                default:
                    return "Unknown vSphere Appliance";
            }
        }

        /// <summary>
        /// Only a "VirtualCenter" endpoint can run as one of its own virtual machines, so a direct
        /// host connection returns null.
        /// </summary>
        public VirtualMachine TryGetVCenterApplianceVirtualMachine()
        {
            if (_vCenterInformation.ServiceContentAboutInfo.ApiType != "VirtualCenter")
                return null;

            // Matches on && before ||. A virtual machine qualifies if its IP list contains
            // ServerAddress exactly. It also qualifies if it has a non-blank hostname that
            // ServerAddress starts with, ignoring case, so hostname "vc01" matches server address
            // "vc01.example.local". The first qualifying machine wins.
            return _vCenterInformation.VirtualMachines?.FirstOrDefault(virtualMachine =>
                new VirtualMachineModel(virtualMachine)
                    .GetIpAddressList(true, true)
                    ?.Any(ipAddress => ipAddress == _vCenterInformation.ServerAddress) == true ||
                !string.IsNullOrWhiteSpace(virtualMachine.Hostname)
                && _vCenterInformation.ServerAddress?.StartsWith(virtualMachine.Hostname,
                    StringComparison.OrdinalIgnoreCase) == true);
        }

        /// <summary>
        /// Builds hosts first, then virtual machines, and copies Source, ScanTimeStamp and Status
        /// from the search root onto every device. When excludeVCenterApplianceSearchRoot is true,
        /// the root's own host or appliance virtual machine is left out so it is not reported
        /// twice.
        /// </summary>
        public List<RapidDiscoveryDevice> GenerateRapidDiscoveryDevices(
            RapidDiscoveryDevice vCenterApplianceDeviceSearchRoot, bool excludeVCenterApplianceSearchRoot = true)
        {
            var rapidDiscoveryDevices = new List<RapidDiscoveryDevice>();

            // Host systems
            foreach (var hostSystem in _vCenterInformation.HostSystems ?? new List<HostSystem>())
            {
                // A host is treated as the search root when its network hostname equals the root's
                // hostname, or when one of its addresses equals the root's IP and its serial
                // number also matches.
                if (excludeVCenterApplianceSearchRoot)
                {
                    // Collects every adapter's IPv4 address, then all of its IPv6 addresses, into
                    // one list so the root IP can be compared against either family. A null
                    // address list contributes nothing.
                    var hostNetworkAdapterIpAddresses = (hostSystem.IpAddresses?.Select(ipAddress => ipAddress.Ipv4Address).ToList() ?? new List<string>()).Concat(hostSystem.IpAddresses?.SelectMany(ipAddress =>
                            ipAddress.Ipv6Addresses ??
                            new List<string>()).Select(
                            ipv6Addresses => ipv6Addresses).ToList() ?? new List<string>()).ToList();

                    if (string.Equals(hostSystem.NetworkHostname, vCenterApplianceDeviceSearchRoot.HostName,
                            StringComparison.OrdinalIgnoreCase))
                        continue;

                    if (hostNetworkAdapterIpAddresses.Any(ipAddress =>
                            string.Equals(ipAddress, vCenterApplianceDeviceSearchRoot.IpAddress,
                                StringComparison.OrdinalIgnoreCase))
                        && hostSystem.SerialNumber == vCenterApplianceDeviceSearchRoot.SerialNumber)
                    {
                        continue;
                    }
                }

                // Physical hosts get no UUID. The IP is the first adapter's IPv4 address, or that
                // adapter's first IPv6 address when it has no IPv4.
                var rapidDiscoveryDevice = new RapidDiscoveryDevice
                {
                    Source = vCenterApplianceDeviceSearchRoot.Source,
                    OperatingSystemCategory = OperatingSystemCategoryModel.GetOperatingSystemCategory(hostSystem.OperatingSystem),
                    ScanTimeStamp = vCenterApplianceDeviceSearchRoot.ScanTimeStamp,
                    Status = vCenterApplianceDeviceSearchRoot.Status,
                    HostName = hostSystem.NetworkHostname,
                    OperatingSystemName = hostSystem.OperatingSystem,
                    Domain = hostSystem.Domain,
                    IpAddress = hostSystem.IpAddresses?.FirstOrDefault()?.Ipv4Address ??
                                hostSystem.IpAddresses?.FirstOrDefault()?.Ipv6Addresses?.FirstOrDefault(),
                    SerialNumber = hostSystem.SerialNumber,
                    Uuid = null,
                    Vendor = hostSystem.Manufacturer,
                    Model = hostSystem.Model,
                    IsVirtualMachine = false,
                    CpuInformation = new RapidDiscoveryCpuInformation
                    {
                        Sockets = hostSystem.CpuInfo?.Packages,
                        CpuCores = hostSystem.CpuInfo?.Cores,
                        CpuMhz = hostSystem.CpuInfo?.Hz / 1000000d,
                        ModelName = hostSystem.CpuInfo?.Description
                    },
                    MemoryInformation = new RapidDiscoveryMemoryInformation { TotalMemory = (ulong)hostSystem.MemoryBytes }
                };

                rapidDiscoveryDevices.Add(rapidDiscoveryDevice);
            }

            // Virtual machines
            var virtualMachines = _vCenterInformation.VirtualMachines ?? new List<VirtualMachine>();
            // Worked out even when nothing is excluded, because the category assignment below also
            // uses it to label the appliance.
            var vCenterApplianceVirtualMachine = TryGetVCenterApplianceVirtualMachine();

            if (excludeVCenterApplianceSearchRoot)
            {
                // Drops the appliance virtual machine. When no appliance was found, the null
                // result is compared with each virtual machine instead.
                virtualMachines = virtualMachines.Where(virtualMachine =>
                    virtualMachine != vCenterApplianceVirtualMachine).ToList();
            }

            // Each virtual machine borrows its CPU speed and model from the first host whose VM id
            // list contains it. Both stay null when no host lists it.
            foreach (var virtualMachine in virtualMachines)
            {
                var hostSystem = _vCenterInformation.HostSystems?.FirstOrDefault(host => host.VirtualMachineManagedIds.Contains(virtualMachine.ManagedObjectId));
                var virtualMachineIpAddressList =
                    new VirtualMachineModel(virtualMachine).GetIpAddressList(true, true);

                // The "vCenter" category can only come out of this branch when
                // excludeVCenterApplianceSearchRoot is false, because otherwise the appliance was
                // filtered out above.
                var rapidDiscoveryDevice = new RapidDiscoveryDevice
                {
                    Source = vCenterApplianceDeviceSearchRoot.Source,
                    OperatingSystemCategory =
                        vCenterApplianceVirtualMachine == virtualMachine
                            ? "vCenter"
                            : OperatingSystemCategoryModel.GetOperatingSystemCategory(virtualMachine.OperatingSystem),
                    ScanTimeStamp = vCenterApplianceDeviceSearchRoot.ScanTimeStamp,
                    Status = vCenterApplianceDeviceSearchRoot.Status,
                    HostName = virtualMachine.Hostname ?? virtualMachine.Name,
                    OperatingSystemName = virtualMachine.OperatingSystem,
                    IpAddress = virtualMachineIpAddressList.FirstOrDefault(),
                    SerialNumber = null,
                    Uuid = virtualMachine.Uuid,
                    Vendor = null,
                    IsVirtualMachine = true,
                    CpuInformation = new RapidDiscoveryCpuInformation
                    {
                        Sockets = virtualMachine.CoresPerSocket != null
                            ? virtualMachine.CpuCount / virtualMachine.CoresPerSocket
                            : 1,
                        CpuCores = virtualMachine.CpuCount,
                        CpuMhz = hostSystem?.CpuInfo?.Hz / 1000000d,
                        ModelName = hostSystem?.CpuInfo?.Description
                    },
                    MemoryInformation = new RapidDiscoveryMemoryInformation
                    {
                        TotalMemory = (ulong)UnitConverter.ConvertStorageSizeUnit(virtualMachine.MemoryMib,
                            StorageSizeUnit.MiB,
                            StorageSizeUnit.Byte, 2)
                    }
                };

                // A guest that reports its hostname as "localhost" would be indistinguishable from
                // others, so it falls back to the inventory name.
                if (rapidDiscoveryDevice.HostName.Equals("localhost", StringComparison.OrdinalIgnoreCase))
                    rapidDiscoveryDevice.HostName = virtualMachine.Name;

                rapidDiscoveryDevices.Add(rapidDiscoveryDevice);
            }

            return rapidDiscoveryDevices;
        }

        /// <summary>
        /// Lazy iterator, so rows are built only as the caller enumerates them.
        /// </summary>
        public IEnumerable<VirtualMachineRow> GetVirtualMachinesDataSource()
        {
            foreach (var virtualMachine in _vCenterInformation.VirtualMachines ?? new List<VirtualMachine>())
            {
                var virtualMachineRow = new VirtualMachineModel(virtualMachine).GetVirtualMachineRowDataSourceItem();
                virtualMachineRow.VCenterVersion = GetVSphereTargetOperatingSystemFullName();

                // All datastores that list this virtual machine are joined with ", " into one
                // cell.
                var datastoreHosts = _vCenterInformation.Datastores
                    .Where(datastore => datastore.VirtualMachineManagedIds.Contains(virtualMachine.ManagedObjectId)).ToArray();
                virtualMachineRow.DatastoreNames = string.Join(", ", datastoreHosts.Select(datastore => datastore.Name));

                // GetHostByVirtualMachineId uses First, so enumeration throws if a virtual machine
                // is not listed under any host. The cluster indexer then relies on that host being
                // a key in the cluster map.
                var hostSystem = GetHostByVirtualMachineId(virtualMachine.ManagedObjectId);
                virtualMachineRow.HostSystemName = hostSystem.Name;
                virtualMachineRow.DatacenterNames = GetDatacenterNameByHostId(hostSystem.ManagedObjectId);
                virtualMachineRow.ClusterNames = _hostSystemClusterMap.Value[hostSystem.ManagedObjectId];

                yield return virtualMachineRow;
            }
        }

        /// <summary>
        /// Builds the whole list eagerly. A host with no physical adapters contributes no rows.
        /// </summary>
        public IEnumerable<HostNetworkAdapterRow> GetHostNetworkAdaptersDataSource()
        {
            var hostNetworkAdapters = new List<HostNetworkAdapterRow>();
            foreach (var hostSystem in _vCenterInformation.HostSystems ?? new List<HostSystem>())
            {
                var hostNetworkAdapterRows = hostSystem.PhysicalNetworkAdapters?.Select(
                    hostNetworkAdapter => new HostNetworkAdapterRow
                    {
                        Cluster = _hostSystemClusterMap.Value[hostSystem.ManagedObjectId],
                        HostSystemName = hostSystem.Name,
                        DeviceName = hostNetworkAdapter.DeviceName,
                        Name = hostNetworkAdapter.Name,
                        SpeedMpbs = hostNetworkAdapter.SpeedMbps,
                        Vendor = hostNetworkAdapter.Vendor
                    }) ?? new List<HostNetworkAdapterRow>();

                hostNetworkAdapters.AddRange(hostNetworkAdapterRows);
            }

            return hostNetworkAdapters;
        }

        /// <summary>
        /// Builds the rows eagerly. Each disk row from VirtualMachineModel gets its owning host's
        /// datacenter, cluster, host name and the server version.
        /// </summary>
        public IEnumerable<VirtualMachineDiskRow> GetVirtualMachineDisksDataSource()
        {
            var virtualMachineDisks = new List<VirtualMachineDiskRow>();
            foreach (var virtualMachine in _vCenterInformation.VirtualMachines ?? new List<VirtualMachine>())
            {
                var hostSystem = GetHostByVirtualMachineId(virtualMachine.ManagedObjectId);
                var diskRows = new VirtualMachineModel(virtualMachine).GetVirtualMachineDiskRowDataSourceItem()
                    .Select(disk =>
                    {
                        // The datacenter and cluster are looked up again for every disk, but they
                        // are the same for all disks of one virtual machine.
                        disk.Datacenter = GetDatacenterNameByHostId(hostSystem.ManagedObjectId);
                        disk.Cluster = _hostSystemClusterMap.Value[hostSystem.ManagedObjectId];
                        disk.VCenter =
                            GetVSphereTargetOperatingSystemFullName();
                        disk.HostSystemName = hostSystem.Name;
                        return disk;
                    }).ToList();

                virtualMachineDisks.AddRange(diskRows);
            }

            return virtualMachineDisks;
        }

        /// <summary>
        /// Lazy projection with exactly one licence row per host, in host order.
        /// </summary>
        public IEnumerable<HostLicenseRow> GetHostSystemLicensesDataSource()
        {
            return (_vCenterInformation.HostSystems ?? new List<HostSystem>()).Select(hostSystem => new HostLicenseRow
            {
                Name = hostSystem.Name,
                SoftwareTitle = hostSystem.AssignedLicenseName,
                OperatingSystem = hostSystem.OperatingSystem
            });
        }

        /// <summary>
        /// Local capacity is the host's first non-shared datastore plus any other large local
        /// disks. Free capacity comes only from that datastore.
        /// </summary>
        public IEnumerable<HostSystemRow> GetHostSystemDataSource()
        {
            foreach (var hostSystem in _vCenterInformation.HostSystems ?? new List<HostSystem>())
            {
                // Only a datastore with MultipleHostAccess == false counts as the host's local
                // datastore. If there are several, the first one that lists the host is used.
                var hostDatastore = _vCenterInformation.Datastores
                    .Where(datastore => datastore.MultipleHostAccess == false)
                    .FirstOrDefault(datastore => datastore.DatastoreHostManagedIds.Contains(hostSystem.ManagedObjectId));

                // Leaves out the LUNs behind that datastore and any vSAN disks so they are not
                // counted twice. Keeps only LUNs of type "disk" larger than 1 MiB.
                var allocatedDisks = hostSystem.ScsiLun?.Where(scsiLun =>
                    !(hostDatastore?.DiskNames ?? new List<string>()).Contains(scsiLun.CanonicalName) &&
                    !hostSystem.VSanDisksCanonicalNames.Contains(scsiLun.CanonicalName) && scsiLun.LunType == "disk" &&
                    scsiLun.BlocksCount * scsiLun.BlocksSize > MinimumDiskSizeBytes);

                var datastoreCapacityBytes = hostDatastore?.CapacityBytes ?? 0;

                // For example, two extra 500 GiB disks plus a 100 GiB datastore with 40 GiB free
                // give local 1100, free 40 and used 1060 GiB. When the host reports no SCSI LUNs,
                // the lifted addition is null and local capacity becomes 0.
                var localCapacityBytes = (allocatedDisks?.Sum(scsiLun => scsiLun.BlocksCount * scsiLun.BlocksSize) +
                                          datastoreCapacityBytes) ?? 0;
                var freeCapacityBytes = hostDatastore?.FreeCapacityBytes ?? 0;
                var usedCapacityBytes = localCapacityBytes - freeCapacityBytes;

                var hostSystemRow = new HostSystemModel(hostSystem).GetHostSystemDataSourceItem();
                hostSystemRow.Datacenter = GetDatacenterNameByHostId(hostSystem.ManagedObjectId);
                hostSystemRow.VCenter = GetVSphereTargetOperatingSystemFullName();
                hostSystemRow.Cluster = _hostSystemClusterMap.Value[hostSystem.ManagedObjectId];
                // Converted to GiB with two decimals, then rounded to a whole number, so 931.51
                // becomes 932.
                hostSystemRow.LocalCapacityGib =
                    (long)Math.Round(UnitConverter.ConvertStorageSizeUnit(localCapacityBytes, StorageSizeUnit.Byte, StorageSizeUnit.Gibibyte, 2));
                hostSystemRow.FreeCapacityGib =
                    (long)Math.Round(UnitConverter.ConvertStorageSizeUnit(freeCapacityBytes, StorageSizeUnit.Byte, StorageSizeUnit.Gibibyte, 2));
                hostSystemRow.UsedCapacityGib =
                    (long)Math.Round(UnitConverter.ConvertStorageSizeUnit(usedCapacityBytes, StorageSizeUnit.Byte, StorageSizeUnit.Gibibyte, 2));
                yield return hostSystemRow;
            }
        }

        /// <summary>
        /// Streams each host's disk rows and fills in the host's cluster, which is looked up once
        /// per host.
        /// </summary>
        public IEnumerable<HostDiskRow> GetHostDisksDataSource()
        {
            foreach (var hostSystem in _vCenterInformation.HostSystems ?? new List<HostSystem>())
            {
                var hostSystemCluster = _hostSystemClusterMap.Value[hostSystem.ManagedObjectId];
                var diskRows = new HostSystemModel(hostSystem).GetHostDisksDataSourceItem();
                foreach (var diskRow in diskRows)
                {
                    diskRow.Cluster = hostSystemCluster;
                    yield return diskRow;
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first pass emits one row per datastore per host and records
        /// which disk names each host already uses. The second pass then emits the remaining large
        /// local disks of each host. Both the map and the vSAN cluster list are filled in the first
        /// pass, which must finish before the second begins.
        /// </summary>
        public IEnumerable<HostDeviceRow> GetHostDevicesDataSource()
        {
            // Accumulates, per host, the distinct disk names already covered by datastore rows, so
            // the second pass does not report them again as local disks.
            Dictionary<HostSystem, List<string>> hostSystemToDiskNamesMap = new Dictionary<HostSystem, List<string>>();
            // Collects vSAN clusters found through shared datastores. One cluster can be added
            // once for each of its datastores.
            List<ClusterComputeResource> vSanEnabledClusters = new List<ClusterComputeResource>();

            foreach (var datastore in _vCenterInformation.Datastores ?? new List<Datastore>())
            {
                ClusterComputeResource cluster = null;
                // Only shared datastores are matched to a vSAN cluster that lists them. Local
                // datastores keep a null cluster.
                if (datastore.MultipleHostAccess == true)
                {
                    cluster = _vCenterInformation.ClusterComputeResources?.FirstOrDefault(clusterComputeResource =>
                        clusterComputeResource.IsVSan && clusterComputeResource.DatastoreManagedObjectIds.Contains(datastore.ManagedObjectId));

                    if (cluster != null)
                    {
                        vSanEnabledClusters.Add(cluster);
                    }
                }
                
                var datastoreItem = new DatastoreModel(datastore, cluster).GetDataSourceItem();
                datastoreItem.VCenterVersion = GetVSphereTargetOperatingSystemFullName();

                // Datastore rows take their datacenter from the first host mounting the datastore.
                // With no hosts, the empty id finds no map entry and the datacenter is an empty
                // string.
                var datacenterHosts = _vCenterInformation.HostSystems
                    .Where(hostSystem => datastore.DatastoreHostManagedIds.Contains(hostSystem.ManagedObjectId)).ToList();
                
                var datacenter = datacenterHosts.FirstOrDefault()?.ManagedObjectId ?? string.Empty;

                datastoreItem.Datacenter = GetDatacenterNameByHostId(datacenter);

                foreach (var hostSystem in datacenterHosts)
                {
                    // Hosts whose disks are managed by the datastore's vSAN cluster get a row
                    // without LUN details, and their disks are not recorded as allocated.
                    if (cluster != null && cluster.HostSystemIdToVSanManagedDisksMap.ContainsKey(hostSystem.ManagedObjectId))
                    {
                        yield return new HostDeviceRow(datastoreItem)
                        {
                            HostSystemName = hostSystem.Name
                        };
                        continue;
                    }

                    // Prefers a LUN that backs this datastore and otherwise takes one of the
                    // host's vSAN disks. Its details fill the row. A host with neither gets no row
                    // for this datastore.
                    var scsiLun = hostSystem.ScsiLun?.FirstOrDefault(scsiLun => datastore.DiskNames.Contains(scsiLun.CanonicalName)) 
                        ?? hostSystem.ScsiLun?.FirstOrDefault(scsiLun => hostSystem.VSanDisksCanonicalNames.Contains(scsiLun.CanonicalName));

                    if (scsiLun == null)
                        continue;

                    // Add the host system, diskNames to the list
                    var hostDiskNames = new List<string>();
                    // Records both the datastore's disks and the host's vSAN disks as allocated.
                    // When the host already has an entry, the lists are merged and duplicates
                    // removed.
                    hostDiskNames.AddRange(datastore.DiskNames);
                    hostDiskNames.AddRange(hostSystem.VSanDisksCanonicalNames);

                    if (hostSystemToDiskNamesMap.ContainsKey(hostSystem))
                    {
                        hostDiskNames.AddRange(hostSystemToDiskNamesMap[hostSystem]);
                        hostDiskNames = hostDiskNames.Distinct().ToList();
                        hostSystemToDiskNamesMap[hostSystem] = hostDiskNames;
                    }
                    else
                    {
                        hostDiskNames = hostDiskNames.Distinct().ToList();
                        hostSystemToDiskNamesMap.Add(hostSystem, hostDiskNames);
                    }

                    yield return new HostDeviceRow(datastoreItem)
                    {
                        HostSystemName = hostSystem.Name,
                        LunType = scsiLun.LunType,
                        Model = scsiLun.Model,
                        Vendor = scsiLun.Vendor,
                        ScsiLevel = scsiLun.ScsiLevel,
                        VStorageSupport = scsiLun.VStorageSupport
                    };
                }
            }

            // Second pass: every remaining LUN of type "disk" larger than 1 MiB that is not
            // vSAN-managed and was not already listed is reported as a fully used local device.
            foreach (var hostSystem in _vCenterInformation.HostSystems ?? new List<HostSystem>())
            {
                var hostSystemAllocatedDiskNames = new List<string>();
                if (hostSystemToDiskNamesMap.ContainsKey(hostSystem))
                {
                    hostSystemAllocatedDiskNames = hostSystemToDiskNamesMap[hostSystem];
                }

                // The first recorded vSAN cluster that manages disks on this host supplies the
                // names to exclude. Null entries become null names.
                var vSanCluster = vSanEnabledClusters.FirstOrDefault(cluster =>
                    cluster.HostSystemIdToVSanManagedDisksMap.ContainsKey(hostSystem.ManagedObjectId));
                var vSanManagedDisks = vSanCluster?.HostSystemIdToVSanManagedDisksMap[hostSystem.ManagedObjectId]
                    ?.Select(scsiLun => scsiLun?.CanonicalName) ?? new List<string>();

                var localScsiLuns = hostSystem.ScsiLun?.Where(scsiLun =>
                        !vSanManagedDisks.Contains(scsiLun.CanonicalName) &&
                        !hostSystemAllocatedDiskNames.Contains(scsiLun.CanonicalName)
                        && scsiLun.LunType == "disk"
                        && scsiLun.BlocksCount * scsiLun.BlocksSize > MinimumDiskSizeBytes).ToList();

                if (localScsiLuns == null)
                    continue;

                foreach (var localScsiLun in localScsiLuns)
                {
                    // Unlike the host rows, this cast truncates rather than rounds, so 931.51 GiB
                    // becomes 931.
                    var localCapacityGib = (long)UnitConverter.ConvertStorageSizeUnit(localScsiLun.BlocksCount * localScsiLun.BlocksSize, StorageSizeUnit.Byte, StorageSizeUnit.Gibibyte, 2);
                    yield return new HostDeviceRow
                    {
                        HostSystemName = hostSystem.Name,
                        Name = localScsiLun.DisplayName,
                        Type = "Local",
                        CapacityGib = localCapacityGib,
                        FreeCapacityGib = 0,
                        UsedCapacityGib = localCapacityGib,
                        Vendor = localScsiLun.Vendor,
                        Model = localScsiLun.Model,
                        LunType = localScsiLun.LunType,
                        ScsiLevel = localScsiLun.ScsiLevel,
                        VStorageSupport = localScsiLun.VStorageSupport,
                        Datacenter = GetDatacenterNameByHostId(hostSystem.ManagedObjectId),
                        VCenterVersion =
                            GetVSphereTargetOperatingSystemFullName(),
                        VirtualMachinesCount = 0
                    };
                }
            }
        }

        /// <summary>
        /// Returns the first host whose VM id list contains the id. First throws
        /// InvalidOperationException when none does.
        /// </summary>
        private HostSystem GetHostByVirtualMachineId(string virtualMachineId)
        {
            return _vCenterInformation.HostSystems
                .First(host => host.VirtualMachineManagedIds.Contains(virtualMachineId));
        }

        /// <summary>
        /// Returns an empty string for an id missing from the map. A host that is in the map but
        /// has no datacenter returns its stored null.
        /// </summary>
        private string GetDatacenterNameByHostId(string hostId)
        {
            if (!_hostSystemDatacenterMap.Value.TryGetValue(hostId, out var datacenterName))
            {
                return string.Empty;
            }

            return datacenterName;
        }
    }
}
