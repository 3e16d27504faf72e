/*
 * Builds an inventory spreadsheet from server data collected over WMI and kept by the persistence
 * model. CreateReportAsync loads every stored WMI record once and hands that one list to each
 * sheet builder. Only the server and server-disk sheets are limited to the servers passed in,
 * matched by id; the other sheets cover every stored record. The hypervisor sheet is built only
 * when a selected server is flagged as a hypervisor. After the workbook is written, the stored
 * data is cleared, so a second report needs fresh collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.ExcelGeneration.DataSources;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DataContracts.InventoryReport;
using GartaTro.SyvoVel.Facades;
using GartaTro.SyvoVel.Infrastructure;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;
using Application = GartaTro.SyvoVel.BusinessObjects.Application;
using Disk = GartaTro.SyvoVel.BusinessObjects.Disk;
using DomainObjectsDisk = GartaTro.SyvoVel.DomainObjects.Disk;
using DomainObjectsServer = GartaTro.SyvoVel.DomainObjects.Server;

namespace GartaTro.SyvoVel.Models.Impl;

/// <summary>
/// Turns WMI records into row collections, one per worksheet, and passes them with a details sheet
/// to the Excel facade; disk, CPU, GPU, application and server details come from the injected
/// models.
/// </summary>
public class InventoryReportModel : IInventoryReportModel
{
    private readonly IExcelGenerationFacade _excelGenerationFacade;

    private readonly IDiskModel _diskModel;

    private readonly IApplicationModel _applicationModel;

    private readonly IGpuModel _gpuModel;

    private readonly IPersistenceModel _persistenceModel;

    private readonly IServerModel _serverModel;

    private readonly ICpuModel _cpuModel;

    public InventoryReportModel(
        IExcelGenerationFacade excelGenerationFacade,
        IDiskModel diskModel,
        IApplicationModel applicationModel,
        IGpuModel gpuModel,
        IPersistenceModel persistenceModel,
        IServerModel serverModel,
        ICpuModel cpuModel
    )
    {
        _excelGenerationFacade = excelGenerationFacade;
        _diskModel = diskModel;
        _applicationModel = applicationModel;
        _gpuModel = gpuModel;
        _serverModel = serverModel;
        _cpuModel = cpuModel;
        _persistenceModel = persistenceModel;
    }

    /// <summary>
    /// Runs the whole report: load stored data, build every sheet source, write the workbook to
    /// reportPath, then clear the store.
    /// </summary>
    public async Task CreateReportAsync(
        string reportPath,
        string projectOwner,
        List<DomainObjectsServer> serversForReport,
        CancellationToken cancellationToken
    )
    {
        // Every builder below reads this single list, so all sheets describe the same snapshot of
        // collected data.
        var inventoryModeProjectsWmiReport =
            await _persistenceModel.GetAllServersData(cancellationToken);
        // The hypervisor decision comes from the selected domain servers, not from the WMI
        // records; the hypervisor builder itself then keeps only records that actually list
        // virtual machines.
        bool isHypervisorPresent = serversForReport.Any(server => server.IsHypervisor);

        var serverDataSource = CreateServersSheetDataSource(
            inventoryModeProjectsWmiReport
            , serversForReport
            , cancellationToken
        );
        var gpuDataSource = CreateGpuSheetDataSource(inventoryModeProjectsWmiReport);
        
        // With no hypervisor among the selected servers, null goes to the facade in place of the
        // hypervisor sheet source.
        var hypervDataSource = isHypervisorPresent
            ? CreateHyperVisorSheetDataSource(inventoryModeProjectsWmiReport)
            : null;
        
        var serverDiskDataSource = CreateServerDisksSheetDataSource(
            inventoryModeProjectsWmiReport,
            serversForReport,
            cancellationToken
        );

        var virtualMachinesDataSource = CreateVirtualMachinesDataSource(
            inventoryModeProjectsWmiReport,
            cancellationToken
        );

        var clusterDisksDataSource = CreateClusterDisksDataSource(
            inventoryModeProjectsWmiReport,
            cancellationToken
        );

        var applicationDataSource =
            CreateApplicationsSheetDataSource(inventoryModeProjectsWmiReport, cancellationToken);

        // GenerateExcel is synchronous, so Task.Run moves it off the calling thread; the token
        // only stops the work if it is cancelled before the task starts, not once writing is under
        // way.
        await Task.Run(
            () => _excelGenerationFacade.GenerateExcel(
                reportPath,
                CreateDetailsSheetRows(projectOwner),
                serverDataSource,
                gpuDataSource,
                hypervDataSource,
                serverDiskDataSource,
                clusterDisksDataSource,
                virtualMachinesDataSource,
                applicationDataSource
            ),
            cancellationToken
        );
        // Reached only when generation finished without throwing; if writing the workbook fails,
        // the exception skips this call and the stored data stays in place.
        await _persistenceModel.ClearAllData(cancellationToken);
    }


    /// <summary>
    /// Builds the fixed key/value rows of the details sheet, always in this order: inventory mode,
    /// project name, creation date, owner and build version, each stored as a string cell.
    /// </summary>
    public List<ExcelGeneration.Models.ExcelDetailsRow> CreateDetailsSheetRows(string projectOwner)
    {
        List<ExcelGeneration.Models.ExcelDetailsRow> excelRows = new();

        // The value cell holds a single space rather than being empty.
        excelRows.Add(
            new()
            {
                Title = "Inventory Mode",
                Value = new DocumentFormat.OpenXml.Spreadsheet.Cell
                {
                    CellValue = new(" "),
                    DataType = new(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
                }
            }
        );

        excelRows.Add(
            new()
            {
                Title = "Project Name",
                Value = new DocumentFormat.OpenXml.Spreadsheet.Cell
                {
                    CellValue = new("N/A"),
                    DataType = new(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
                }
            }
        );

        // The timestamp is taken in UTC when the rows are built and formatted day-first with a
        // 24-hour clock; no time zone is written.
        excelRows.Add(
            new()
            {
                Title = "Project Creation Date",
                Value = new DocumentFormat.OpenXml.Spreadsheet.Cell
                {
                    CellValue = new(DateTime.UtcNow.ToString("dd/MM/yyyy HH:mm")),
                    DataType = new(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
                }
            }
        );

        excelRows.Add(
            new ExcelGeneration.Models.ExcelDetailsRow()
            {
                Title = "Owner",
                Value = new DocumentFormat.OpenXml.Spreadsheet.Cell
                {
                    CellValue = new(projectOwner),
                    DataType = new(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
                }
            }
        );

        // The version shown is that of the assembly containing this model.
        excelRows.Add(
            new ExcelGeneration.Models.ExcelDetailsRow()
            {
                Title = "Collector Build Version",
                Value = new DocumentFormat.OpenXml.Spreadsheet.Cell
                {
                    CellValue = new(Assembly.GetExecutingAssembly().GetName().Version.ToString()),
                    DataType = new(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
                }
            }
        );

        return excelRows;
    }

    /// <summary>
    /// Produces one row per logical disk, or one row per disk that has no logical disks, for every
    /// WMI record that matches a selected server; the rows of all servers end up in one list sorted
    /// by device name.
    /// </summary>
    public GenericDataSource<ServerDiskRow> CreateServerDisksSheetDataSource(
        List<WmiInformation> wmiInformationList,
        List<DomainObjectsServer> serversForReport,
        CancellationToken cancellationToken
    )
    {
        List<ServerDiskRow> serverDiskRows = new();
        
        foreach (var wmiInformation in wmiInformationList)
        {
            // GetServerId runs inside the predicate, so it is evaluated once per candidate server;
            // ids compare ordinally ignoring case, and with duplicate ids the first selected
            // server wins.
            DomainObjectsServer? reportServerItem = serversForReport.FirstOrDefault(
                server => server.Id.Equals(
                    _serverModel.GetServerId(wmiInformation),
                    StringComparison.OrdinalIgnoreCase
                )
            );

            // WMI records for servers that were not selected produce no disk rows.
            if (reportServerItem == null)
            {
                continue;
            }

            string serverName = wmiInformation.ComputerSystem.Name;
            // All disks read from the WMI record are passed, together with the disk list saved on
            // the selected server, to GetFilteredDisks; only the disks it returns are reported.
            List<Disk> disksFromWmiInformation = _diskModel.GetAllDisks(wmiInformation).ToList();
            List<Disk> disksFromReportServerItem = _diskModel.GetFilteredDisks(
                reportServerItem.Disks.ToList(),
                disksFromWmiInformation
            );

            var serverDisksForWmiInformation = new List<ServerDiskRow>();
            foreach (var currentDisk in disksFromReportServerItem)
            {
                // A null or empty LogicalDisks collection sends the disk down the whole-disk
                // branch instead.
                if (currentDisk.LogicalDisks != null && currentDisk.LogicalDisks.Any())
                {
                    foreach (var logicalDisk in currentDisk.LogicalDisks)
                    {
                        long logicalDiskSizeBytes = logicalDisk.Size;
                        long logicalDiskFreeSpaceBytes = logicalDisk.FreeSpace;

                        // The device name joins disk index and logical disk id with a space, e.g.
                        // index 0 and id "C:" give "0 C:".
                        serverDisksForWmiInformation.Add(
                            CreateServerDiskRow(
                                serverName: serverName,
                                disk: currentDisk,
                                deviceName: $"{currentDisk.Index} {logicalDisk.Id}",
                                diskSizeBytes: logicalDiskSizeBytes,
                                diskFreeSpaceBytes: logicalDiskFreeSpaceBytes
                            )
                        );
                    }
                }
                else
                {
                    // Whole-disk rows are named by the disk index alone, e.g. "1".
                    long diskSizeBytes = currentDisk.Size;
                    long diskFreeSpaceBytes = currentDisk.Size;

                    serverDisksForWmiInformation.Add(
                        CreateServerDiskRow(
                            serverName: serverName,
                            disk: currentDisk,
                            deviceName: currentDisk.Index.ToString(),
                            diskSizeBytes: diskSizeBytes,
                            diskFreeSpaceBytes: diskFreeSpaceBytes
                        )
                    );
                }
            }

            serverDiskRows.AddRange(serverDisksForWmiInformation);
        }

        // Sorting is by the device-name string across all servers, so rows of different servers
        // interleave and "10 D:" sorts before "2 C:".
        return new GenericDataSource<ServerDiskRow>(
            serverDiskRows.OrderBy(disk => disk.DeviceName)
        );
    }

    /// <summary>
    /// Lists every installed application of every stored WMI record, one row per application name,
    /// with the server name and operating system caption repeated on each row.
    /// </summary>
    public GenericDataSource<ApplicationRow> CreateApplicationsSheetDataSource(
        List<WmiInformation> wmiInformationList,
        CancellationToken cancellation
    )
    {
        List<ApplicationRow> applicationDataSource = new();
        foreach (var wmiInformation in wmiInformationList)
        {
            IEnumerable<string> applicationNames = _applicationModel.GetApplications(wmiInformation)
                .Select(application => application.Name);
            var epAddedApplications = epAppend(applicationNames, wmiInformation);
            applicationDataSource.AddRange(epAddedApplications);
        }

        return new GenericDataSource<ApplicationRow>(applicationDataSource);

        // Looks up server name and OS once per record and projects each name into a row; the
        // projection is lazy and is materialised by AddRange inside the loop.
        IEnumerable<ApplicationRow> epAppend(
            IEnumerable<string> applicationNames,
            WmiInformation wmiInformation
        )
        {
            var (serverName, operatingSystem) = GetServerAndOperatingSystem(wmiInformation);
            return applicationNames.Select(
                application => new ApplicationRow
                {
                    ServerName = serverName,
                    SoftwareTitle = application,
                    OperatingSystem = operatingSystem
                }
            );
        }
    }

    /// <summary>
    /// Builds one summary row per WMI record that matches a selected server, combining server
    /// details, CPU figures and capacity summed over the logical disks of that server's reported
    /// disks.
    /// </summary>
    public GenericDataSource<ServerRow> CreateServersSheetDataSource(
        List<WmiInformation> wmiInformationList,
        List<DomainObjectsServer> serversForReport,
        CancellationToken cancellationToken
    )
    {
        List<ServerRow> serverRows = new();
        foreach (var wmiInformation in wmiInformationList)
        {
            // Same case-insensitive id match as the disk sheet; unmatched records add no row.
            var reportServerItem = serversForReport.FirstOrDefault(
                reportServerItem =>
                    reportServerItem.Id.Equals(
                        _serverModel.GetServerId(wmiInformation),
                        StringComparison.OrdinalIgnoreCase
                    )
            );

            if (reportServerItem != null)
            {
                // The disk list is filtered exactly as for the server-disk sheet, so this row's
                // capacity totals agree with that sheet's per-logical-disk rows.
                var wmiLogicalDisks = _diskModel.GetFilteredDisks(
                    reportServerItem.Disks.ToList(),
                    _diskModel.GetAllDisks(wmiInformation).ToList()
                ).ToList();

                Server currentServer = _serverModel.GetServer(wmiInformation);

                var cpus = _cpuModel.GetCpuList(wmiInformation);
                // Flattens the reported disks to their logical disks; disks without logical disks
                // add nothing to the totals.
                var nonNetworkedLogicalDisks = wmiLogicalDisks
                    .SelectMany(
                        disk => disk.LogicalDisks,
                        (disk, logicalDisk) => logicalDisk
                    )
                    .ToList();

                // Capacity and free space are summed in bytes and converted to GiB only when the
                // row is built, so rounding happens once per total rather than per disk.
                long serverCapacityBytes = nonNetworkedLogicalDisks
                    .Sum(logicalDisk => logicalDisk.Size);

                long serverFreeSpaceBytes = nonNetworkedLogicalDisks
                    .Sum(logicalDisk => logicalDisk.FreeSpace);

                // First requires a non-empty CPU list; a WMI record with no processors makes First
                // throw and ends report creation.
                var cpu = cpus.First();
                // The net speed comes back in MHz and is turned into GHz, e.g. 9576 MHz gives
                // 9.576, shown rounded as 9.58.
                double netCpuClockSpeedGhz = _cpuModel.GetNetClockSpeedMhz(cpus) / 1000.0;
                
                // CpuDescription and CpuGhz describe only the first CPU, e.g. 2394 MHz becomes
                // 2.39 GHz; Sockets is the CPU count and used capacity is total minus free before
                // conversion.
                ServerRow serverRow = new ServerRow
                {
                    Name = currentServer.ServerName,
                    OperatingSystem = currentServer.OperatingSystem,
                    Manufacturer = currentServer.Manufacturer,
                    Model = currentServer.Model,
                    Sockets = cpus.Count,
                    Cores = _cpuModel.GetCoresCount(cpus),
                    CpuDescription = cpu.Description,
                    CpuGhz = Math.Round(cpu.ClockSpeedMhz / 1000.0, 2),
                    NetClockSpeedGhz = Math.Round(netCpuClockSpeedGhz, 2),
                    PhysicalMemoryKib = UnitHelper.BytesToKib(currentServer.MemoryBytes),
                    LocalCapacityGib = UnitHelper.BytesToGib(serverCapacityBytes),
                    FreeCapacityGib = UnitHelper.BytesToGib(serverFreeSpaceBytes),
                    UsedCapacityGib = UnitHelper.BytesToGib(
                        serverCapacityBytes - serverFreeSpaceBytes
                    ),
                    ServiceTag = currentServer.ServiceTag
                };

                serverRows.Add(serverRow);
            }
        }

        return new GenericDataSource<ServerRow>(serverRows);
    }

    /// <summary>
    /// Lists every GPU of every stored WMI record, one row per GPU description, tagged with the
    /// record's server name, OS caption and serial number as service tag.
    /// </summary>
    public GenericDataSource<GpuRow> CreateGpuSheetDataSource(List<WmiInformation> wmiInformationList)
    {
        var gpuDataSource = new List<GpuRow>();
        foreach (var wmiInformation in wmiInformationList)
        {
            var gpuNames = _gpuModel.GetGpuList(wmiInformation).Select(gpu => gpu.Description);
            var epAddedGpu = epAppend(gpuNames, wmiInformation);
            gpuDataSource.AddRange(epAddedGpu);
        }

        return new GenericDataSource<GpuRow>(gpuDataSource);

        IEnumerable<GpuRow> epAppend(IEnumerable<string> gpuNames, WmiInformation wmiInformation)
        {
            var (serverName, operatingSystem) = GetServerAndOperatingSystem(wmiInformation);
            return gpuNames.Select(
                gpuName => new GpuRow
                {
                    ServerName = serverName,
                    Name = gpuName,
                    OperatingSystem = operatingSystem,
                    ServiceTag = wmiInformation.SerialNumber
                }
            );
        }
    }
    
    /// <summary>
    /// Builds one row per WMI record that reports at least one virtual machine, filling hardware
    /// details from the record's computer system, first processor and logical disks.
    /// </summary>
    public GenericDataSource<HypervisorRow> CreateHyperVisorSheetDataSource(
            List<WmiInformation> wmiInformation)
    {
        List<HypervisorRow> hypervisorDataSource = new();
        foreach (var wmiInfo in wmiInformation)
        {
            // Records with no VM information, a null VM list or an empty VM list are skipped, so
            // every row here has at least one guest.
            if (wmiInfo.VmInfo != null && wmiInfo.VmInfo.VirtualMachines != null && (wmiInfo.VmInfo.VirtualMachines?.Count() != 0))
            {
                HypervisorRow row = new HypervisorRow();
                var (serverName, operatingSystem) = GetServerAndOperatingSystem(wmiInfo);

                row.ServerName = serverName;
                row.Datacenter = "";
                row.Cluster = wmiInfo.ClusterInformation?.ClusterName;
                row.OperatingSystem = operatingSystem;
                row.Manufacturer = wmiInfo.ComputerSystem.Manufacturer;
                row.Model = wmiInfo.ComputerSystem.Model;
                row.Sockets = wmiInfo.ComputerSystem.NumberOfProcessors;
                row.Cores = 99;
                // CPU description and clock speeds come from the first processor only, so the
                // Processor array must hold at least one element.
                row.CpuDescription = wmiInfo.Processor[0].Description;
                row.NetClockSpeed = wmiInfo.Processor[0].MaxClockSpeed;
                row.CpuGhz = wmiInfo.Processor[0].CurrentClockSpeed;
                row.PeakCpuPercentage = wmiInfo.Processor[0].LoadPercentage;
                row.TotalCpuHours = 9999;
                row.TotalCpuHours = 9999;
                row.IdleCpuHours = 9999;
                // Thread count is the only CPU figure summed over all processors.
                row.CpuThreads = wmiInfo.Processor.Sum(proc => proc.ThreadCount);
                row.Memory = wmiInfo.ComputerSystem.TotalPhysicalMemory / 1000;
                row.PeakMemoryUsage = 9999;
                // Capacity sums every logical disk in the WMI record, not a filtered disk list;
                // dividing by 1024 three times gives GiB, e.g. 500,107,862,016 bytes gives 465 if
                // the sum is an integer type, since each integer division truncates.
                row.LocalCapacityGib =
                            wmiInfo.LogicalDisk.Sum(drive => drive.Size) / 1024 / 1024 / 1024;
                row.FreeCapacityGib =
                            wmiInfo.LogicalDisk.Sum(drive => drive.FreeSpace) / 1024 / 1024 / 1024;
                // Used capacity is derived from the two already converted values, so it carries
                // their truncation.
                row.UsedCapacityGib = row.LocalCapacityGib - row.FreeCapacityGib;
                row.AverageIops = 9999;
                row.Percent95Iops = 9999;
                row.PeakIops = 9999;
                row.AvgReadLatency = 9999;
                row.AvgWriteLatency = 9999;
                row.QueueDepth = 9999;
                row.PeakThroughput = 9999;
                row.AvgThroughput = 9999;
                row.ReadWriteRatio = 9999;
                // Counts the VM array directly; after the check at the top of the loop this is
                // always at least one.
                row.GuestVmCount = wmiInfo.VmInfo != null && wmiInfo.VmInfo.VirtualMachines != null ? wmiInfo.VmInfo.VirtualMachines!.Length : 0;
                row.NumberOfNics = 99;   
                row.NumberOfHbas = 99;   
                // The two IP columns take the descriptions of the first and second network
                // adapters by index, so the array needs at least two elements.
                row.Ip1 = wmiInfo.NetworkAdapter[0].Description;
                row.Ip2 = wmiInfo.NetworkAdapter[1].Description;
                row.ConfigStatus = "Config status"; 
                row.BootTime = DateTime.Now;
                row.SerialNumber = wmiInfo.SerialNumber;

                hypervisorDataSource.Add(row);
            }

        }
        return new GenericDataSource<HypervisorRow>(hypervisorDataSource);
    }
    
    /// <summary>
    /// Emits one row per virtual machine found in any stored WMI record, with disk sizes in MiB and
    /// memory in bytes; host and hypervisor columns both take the record's Host value.
    /// </summary>
    public GenericDataSource<VirtualMachineRow> CreateVirtualMachinesDataSource(
        List<WmiInformation> wmiInformationList,
        CancellationToken cancellationToken
    )
    {
        List<VirtualMachineRow> virtualMachinesDataSource = new();
        foreach (var wmiInformation in wmiInformationList)
        {
            // Records without VM information or with a null VM list are skipped; an empty list
            // simply adds no rows.
            if (wmiInformation.VmInfo?.VirtualMachines != null)
            {
                if (wmiInformation.VmInfo.VirtualMachines.Any())
                {
                    foreach (var wmiVirtualMachine in wmiInformation.VmInfo.VirtualMachines)
                    {
                        // Capacity sums block size times block count over all of the VM's logical
                        // disk entries, e.g. 512-byte blocks × 2,097,152 blocks = 1,073,741,824
                        // bytes, then converts with BytesToMib; used space is the file size of the
                        // first storage state, or 0 when that entry is null.
                        long totalNumberOfVmDisks = UnitHelper.BytesToMib(
                                (ulong)wmiVirtualMachine.LogicalDiskInfo
                                .Sum(disk => disk.BlockSize * disk.NumberOfBlocks)
                            ),
                            usedBytesForAllDisks = UnitHelper.BytesToMib(
                                (ulong)(wmiVirtualMachine.StorageState[0]?.FileSize ?? 0)
                            );

                        // Summary[0], StorageState[0] and VirtualSystem[0] assume each array has a
                        // first element; the null-conditional operators only cover a null element,
                        // falling back to an empty string or 0.
                        virtualMachinesDataSource.Add(
                            new VirtualMachineRow
                            {
                                VmName = wmiVirtualMachine.ElementName,
                                GuestHostname = wmiInformation.Host,
                                
                                IsRunning = IsWmiVirtualMachineRunning(wmiVirtualMachine.EnabledState),
                                PowerState = "",
                                Uuid = wmiVirtualMachine.Name,
                                
                                InstanceUuid = wmiVirtualMachine.Summary[0]?.Name ?? "",
                                GuestVmOs = wmiVirtualMachine.Summary[0]?.GuestOperatingSystem ?? "",
                                VmClassification = null,
                                VirtualCpu = wmiVirtualMachine.Summary[0]?.NumberOfProcessors?? 0,
                                ProvisionedMemoryBytes = UnitHelper.MibToBytes((ulong)(wmiVirtualMachine.Summary[0]?.MemoryUsage?? 0)),
                                UsedMemoryActiveBytes = UnitHelper.MibToBytes((ulong)(wmiVirtualMachine.Summary[0]?.MemoryUsage??0)),
                                ConsumedMemoryBytes = wmiVirtualMachine.Summary[0]?.MemoryAvailable??0,
                                GuestVmDiskCapacityMiB = totalNumberOfVmDisks,
                                GuestVmDiskUsedMiB = usedBytesForAllDisks,
                                GuestVmPercentOccupancy = totalNumberOfVmDisks == 0
                                    ? "100%"
                                    : $"{Math.Round((double)usedBytesForAllDisks / totalNumberOfVmDisks * 100.0,2).ToString(CultureInfo.InvariantCulture)}%",
                                VirtualDiskSizeMiB = totalNumberOfVmDisks,
                                VirtualDiskUsedMiB = usedBytesForAllDisks,
                                EvtetoToolsVersion = null,
                                ConnectionState = null,
                                Template = !string.IsNullOrEmpty(
                                    wmiVirtualMachine.VirtualSystem[0]?.SecureBootTemplateId ?? ""
                                ),
                                UnsharedMiB = 0,
                                Datacenter = null,
                                Cluster = wmiInformation.ClusterInformation?.ClusterName ?? "",
                                Hypervisor = wmiInformation.Host,
                                GuestIp1 = null,
                                GuestIp2 = null,
                                GuestIp3 = null,
                                GuestIp4 = null,
                                BootTime = null,
                                Disks = wmiVirtualMachine.LogicalDiskInfo.Length,
                                NiCs = 0
                            }
                        );
                    }
                }
            }
        }

        return new GenericDataSource<VirtualMachineRow>(virtualMachinesDataSource);
    }

    /// <summary>
    /// Lists cluster disks that can be traced from a disk through its partition mapping to both a
    /// cluster shared volume and a cluster disk partition; a disk that fails any step of that chain
    /// produces no row.
    /// </summary>
    public GenericDataSource<ClusterDiskRow> CreateClusterDisksDataSource(
        List<WmiInformation> wmiInformationList,
        CancellationToken cancellationToken
    )
    {
        List<ClusterDiskRow> clusterDisksDataSource = new();
        foreach (var wmiInformation in wmiInformationList)
        {
            if (wmiInformation.ClusterInformation?.ClusterDisk != null)
            {
                // Each cluster disk is resolved separately, so one server record can add several
                // rows.
                foreach (var clusterDisk in wmiInformation.ClusterInformation.ClusterDisk)
                {
                    string volumeNameId;
                    // A mapping entry matches when its GroupComponent text contains the disk id as
                    // an ordinal, case-sensitive substring; the first such entry is used.
                    var fetchedDevice =
                        wmiInformation.ClusterInformation?.ClusterDiskToDiskPartition.FirstOrDefault(
                            diskMapItem => diskMapItem.GroupComponent.Contains(clusterDisk.Id)
                        );

                    if (fetchedDevice != null)
                    {
                        // The GUID taken from the mapping's PartComponent is the key that links
                        // the disk to both a shared volume and a partition below.
                        volumeNameId =
                            fetchedDevice.PartComponent.ExtractGuidFromString();
                        var volumeSelect = wmiInformation.ClusterInformation
                            ?.ClusterSharedVolume?.FirstOrDefault(
                                volume => volume.VolumeName.Contains(volumeNameId)
                            );

                        var partitionReference = wmiInformation.ClusterInformation
                            ?.ClusterDiskPartition
                            ?.FirstOrDefault(
                                clusterDiskPartition
                                    => clusterDiskPartition.Path.Contains(volumeNameId)
                            );

                        // Both the volume and the partition must be found; otherwise the disk is
                        // silently left out.
                        if (volumeSelect != null && partitionReference != null)
                        {
                            ClusterDiskRow row = new ClusterDiskRow();

                            row.MachineName = wmiInformation.ComputerSystem.Name;
                            row.DeviceName = volumeSelect.Name;
                            // Capacity converts the disk size from bytes, while free capacity
                            // treats the partition's FreeSpace as mebibytes, so the two figures
                            // are converted from different units.
                            row.CapacityGiB = UnitHelper.BytesToGib(clusterDisk.Size);
                            row.FreeCapacityGiB =
                                UnitHelper.MebibytesToGib(partitionReference.FreeSpace);
                            row.Vendor = clusterDisk.Manufacturer;
                            row.Model = null;
                            row.LunType = null;
                            row.ScsiLevel = null;
                            row.VStorageSupport = null;
                            row.DataCenter = null;
                            clusterDisksDataSource.Add(row);
                        }
                    }
                }
            }
        }

        return new GenericDataSource<ClusterDiskRow>(clusterDisksDataSource);
    }

    /// <summary>
    /// Maps the VM's EnabledState code to a running flag: only 2, 6, 8 and 9 count as running, and
    /// any other value, e.g. 3, gives false.
    /// </summary>
    private static bool IsWmiVirtualMachineRunning(int wmiVirtualMachineEnabledState)
    {
        return wmiVirtualMachineEnabledState switch
        {
            2 or 6 or 8 or 9 => true,
            _ => false,
        };
    }

    /// <summary>
    /// Server name and OS caption shared by the application, GPU and hypervisor sheets so their
    /// rows use identical labels for the same record.
    /// </summary>
    private static (string ServerName, string OperatingSystem) GetServerAndOperatingSystem(
        WmiInformation wmiInformation
    )
    {
        var operatingSystem = wmiInformation.OperatingSystem.Caption;

        return (wmiInformation.ComputerSystem.Name, operatingSystem);
    }

    /// <summary>
    /// Builds one disk row from byte values already chosen by the caller; used space is size minus
    /// free before conversion, e.g. 100 GiB and 40 GiB in bytes give 60 GiB, and LUN type, SCSI
    /// level, vStorage and data center are left empty.
    /// </summary>
    private static ServerDiskRow CreateServerDiskRow(
        string serverName,
        Disk disk,
        string deviceName,
        long diskSizeBytes,
        long diskFreeSpaceBytes
    )
    {
        return new ServerDiskRow
        {
            ServerName = serverName,
            DeviceName = deviceName,
            CapacityGib = UnitHelper.BytesToGib(diskSizeBytes),
            FreeCapacityGib = UnitHelper.BytesToGib(diskFreeSpaceBytes),
            UsedCapacityGib = UnitHelper.BytesToGib(diskSizeBytes - diskFreeSpaceBytes),
            Vendor = disk.Manufacturer,
            Model = disk.Model,
            LunType = string.Empty,
            ScsiLevel = null,
            VStorageSupport = string.Empty,
            DataCenter = string.Empty
        };
    }
}
