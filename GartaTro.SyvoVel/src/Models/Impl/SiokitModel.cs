/*
 * The ISiokitModel implementation, which PerformanceReportModel calls: builds the plog document of
 * a performance report. The inventory (machines, devices, network interfaces) comes from the stored
 * WMI data of each target; each pair of performance frames gives one machine entry, one entry per
 * device and one per network interface; the report is the stored inventory with the appended
 * entries between its start and end times.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DataContracts.Siokit;
using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;
using GartaTro.SyvoVel.Facades;
using GartaTro.SyvoVel.Infrastructure;
using Application = GartaTro.SyvoVel.DataContracts.Siokit.Application;
using Cpu = GartaTro.SyvoVel.DataContracts.Siokit.Cpu;
using NetworkInterface = GartaTro.SyvoVel.DataContracts.Siokit.NetworkInterface;
using Process = GartaTro.SyvoVel.DataContracts.Siokit.Process;

namespace GartaTro.SyvoVel.Models.Impl
{
    public class SiokitModel : ISiokitModel
    {
        /// <summary>
        /// Device sizes are given in blocks of this many bytes.
        /// </summary>
        private const int DeviceBlockSize = 512;

        /// <summary>
        /// A core at or above this busy percentage counts as saturated.
        /// </summary>
        private const double SaturatedCorePercentage = 90;

        private readonly IPersistenceModel _persistenceModel;
        private readonly IFileSystemFacade _fileSystemFacade;
        private readonly IWmiConnectorFactory _wmiConnectorFactory;
        private readonly IServerModel _serverModel;
        private readonly IDiskModel _diskModel;
        private readonly ICpuModel _cpuModel;
        private readonly IApplicationModel _applicationModel;
        private readonly IProcessModel _processModel;
        private readonly INetworkAdapterModel _networkAdapterModel;

        /// <summary>
        /// Machine, device and network interface ids are unique within one report.
        /// </summary>
        private int _lastId;

        public SiokitModel(IPersistenceModel persistenceModel, IFileSystemFacade fileSystemFacade, IWmiConnectorFactory wmiConnectorFactory, IServerModel serverModel,
            IDiskModel diskModel, ICpuModel cpuModel, IApplicationModel applicationModel, IProcessModel processModel, INetworkAdapterModel networkAdapterModel)
        {
            _persistenceModel = persistenceModel;
            _fileSystemFacade = fileSystemFacade;
            _wmiConnectorFactory = wmiConnectorFactory;
            _serverModel = serverModel;
            _diskModel = diskModel;
            _cpuModel = cpuModel;
            _applicationModel = applicationModel;
            _processModel = processModel;
            _networkAdapterModel = networkAdapterModel;
        }

        /// <summary>
        /// One machine with its disks and network interfaces; nothing when the stored server is
        /// not among the report's targets (matchingServer null). Processes and adapters are read
        /// from the target through WMI.
        /// </summary>
        public async Task<PLog> GetTargetInventoryData(WmiInformation wmiInformation, DomainObjects.Server matchingServer, CancellationToken cancellationToken)
        {
            var inventory = new PLog { Machines = new Machines(), Devices = new Devices(), NetworkInterfaces = new NetworkInterfaces() };
            if (matchingServer == null)
            {
                return inventory;
            }

            var server = _serverModel.GetServer(wmiInformation);
            var wmiConnector = _wmiConnectorFactory.CreateConnector(matchingServer.ServerAddress, matchingServer.Username, matchingServer.Password);
            var networkAdapters = await _networkAdapterModel.GetNetworkAdapters(wmiInformation, server, wmiConnector, cancellationToken);
            var processes = await _processModel.GetProcesses(wmiConnector, cancellationToken);

            var machine = new Machine
            {
                Id = NextId(),
                Name = server.ServerName,
                OperatingSystem = server.OperatingSystem,
                Protocol = matchingServer.CommunicationProtocol.ToString(),
                PhysicalMemoryKb = server.MemoryBytes / 1024d,
                NetworkAdaptersCount100Mb = networkAdapters.Count(adapter => adapter.Speed >= 100_000_000UL && adapter.Speed < 1_000_000_000UL),
                NetworkAdaptersCount1Gb = networkAdapters.Count(adapter => adapter.Speed >= 1_000_000_000UL && adapter.Speed < 10_000_000_000UL),
                NetworkAdaptersCount10Gb = networkAdapters.Count(adapter => adapter.Speed >= 10_000_000_000UL),
                Domain = server.Domain,
                Manufacturer = server.Manufacturer,
                Model = server.Model,
                ServiceTag = server.ServiceTag,
                Cluster = matchingServer.Cluster?.Name ?? server.Cluster,
                IsVirtual = matchingServer.IsVirtual,
                HostsVirtualMachines = matchingServer.IsHypervisor,
                GuestVirtualMachineCount = matchingServer.GuestVirtualMachinesCount,
                QueueDepthSupported = server.QueueDepthSupported,
                ReadWriteLatencyMeasurementsSupported = server.ReadWriteLatencyMeasurementsSupported,
                SaturatedCoredSupported = server.SaturatedCoreSupported,
                CpuList = _cpuModel.GetCpuList(wmiInformation)
                    .Select(cpu => new Cpu { Description = cpu.Description, CoresCount = cpu.CoresCount, ClockSpeedGhz = cpu.ClockSpeedMhz / 1000d }).ToList(),
                Applications = _applicationModel.GetApplications(wmiInformation)
                    .Select(application => new Application { Name = application.Name, Version = application.Version }).ToList(),
                Processes = processes.Select(process => new Process
                {
                    Name = process.Name, CpuUsagePercentage = process.CpuUsagePercentage, DiskReadBytes = process.DiskReadBytes,
                    DiskWriteBytes = process.DiskWriteBytes, PageFaults = process.PageFaults, MemoryUsedBytes = process.MemoryUsedBytes
                }).ToList(),
                CustomProperties = new List<CustomProperty>()
            };
            inventory.Machines.MachineList.Add(machine);

            // Free space is known for the volumes ("<index> <drive>") of the collected disks.
            var logicalDisks = _diskModel.GetAllDisks(wmiInformation).SelectMany(disk => disk.LogicalDisks).ToList();
            foreach (var disk in matchingServer.Disks ?? Enumerable.Empty<DomainObjects.Disk>())
            {
                var blocks = disk.CapacityBytes / DeviceBlockSize;
                var freeBytes = logicalDisks.FirstOrDefault(logicalDisk => logicalDisk.Name == disk.Name)?.FreeSpace ?? 0;
                inventory.Devices.DeviceList.Add(new Device
                {
                    Id = NextId(),
                    MachineId = machine.Id,
                    Name = disk.Name,
                    BlockSize = DeviceBlockSize,
                    Blocks = blocks,
                    BlocksFree = freeBytes / DeviceBlockSize,
                    BlocksUsed = blocks - freeBytes / DeviceBlockSize,
                    Scrubs = -1,
                    SerialNumber = disk.SerialNumber
                });
            }

            foreach (var adapter in networkAdapters)
            {
                inventory.NetworkInterfaces.NetworkInterfaceList.Add(new NetworkInterface
                {
                    Id = NextId(),
                    MachineId = machine.Id,
                    Name = adapter.Name,
                    Speed = adapter.Speed / 1_000_000UL,
                    ConfigurationDescription = adapter.ConfigurationDescription
                });
            }

            return inventory;
        }

        /// <summary>
        /// The inventory as plog XML (as BuildReport reads it back).
        /// </summary>
        public string GetInventoryDataText(PLog inventoryData)
        {
            return Serialize(inventoryData, false);
        }

        /// <summary>
        /// Each entry as one XML element on its own line, each line starting with a newline.
        /// </summary>
        public string GetPerformanceDataText(List<BaseEntry> performanceData)
        {
            var lines = Serialize(new Entries { EntryList = performanceData }, true).Split('\n');
            var text = new StringBuilder();
            // The first and last lines are the wrapper's own tags.
            foreach (var line in lines.Skip(1).Take(lines.Length - 2))
            {
                text.Append('\n').Append(line);
            }

            return text.ToString();
        }

        /// <summary>
        /// CPU busy percentage (mean and highest core), saturated cores and page faults per second
        /// between the two frames; the free memory of the new frame. Without a previous frame the
        /// rates are 0.
        /// </summary>
        public MacEntry CalculateMachineEntry(int machineId, PerformanceDataFrame previousFrame, PerformanceDataFrame newFrame)
        {
            var coreBusyPercentages = new List<double>();
            var newCores = newFrame.CpuCoreListMeasurements ?? new List<ProcessorPerformance>();
            for (var core = 0; core < newCores.Count && core < (previousFrame?.CpuCoreListMeasurements?.Count ?? 0); core++)
            {
                var previous = previousFrame.CpuCoreListMeasurements[core];
                var current = newCores[core];
                var elapsed100Ns = Seconds(previous.TimestampPerfTime, current.TimestampPerfTime, current.FrequencyPerfTime) * 10_000_000d;
                // PercentProcessorTime counts idle time in 100 ns units.
                coreBusyPercentages.Add(elapsed100Ns > 0 ? Math.Clamp(100d * (1d - (current.PercentProcessorTime - previous.PercentProcessorTime) / elapsed100Ns), 0d, 100d) : 0d);
            }

            var pageFaults = previousFrame?.MemoryMeasurements == null || newFrame.MemoryMeasurements == null
                ? 0d
                : Rate(previousFrame.MemoryMeasurements.PagesInputPerSec, newFrame.MemoryMeasurements.PagesInputPerSec,
                    previousFrame.MemoryMeasurements.TimestampPerfTime, newFrame.MemoryMeasurements.TimestampPerfTime, newFrame.MemoryMeasurements.FrequencyPerfTime);

            return new MacEntry
            {
                MachineId = machineId,
                FreePhysicalMemoryKb = newFrame.FreePhysicalMemoryKb,
                CpuUsagePercentage = coreBusyPercentages.Any() ? coreBusyPercentages.Average() : 0d,
                MaximumCpuUsagePercentage = coreBusyPercentages.Any() ? coreBusyPercentages.Max() : 0d,
                SaturatedCoresCount = coreBusyPercentages.Count(busy => busy >= SaturatedCorePercentage),
                PageFaultsPerSecond = (int)Math.Round(pageFaults),
                Ticks = newFrame.TimestampTicks
            };
        }

        /// <summary>
        /// One entry per device of the machine that has a physical disk counter of the same name
        /// (or, for a volume "2 D:", of its disk "2 ..."), from the formatted counters of the new
        /// frame, which are per-second values already.
        /// </summary>
        public IEnumerable<Entry> CalculateEntries(int machineId, List<Device> devices, PerformanceDataFrame previousFrame, PerformanceDataFrame newFrame)
        {
            var counters = newFrame.FormattedDiskListMeasurements ?? new List<DiskPerformance>();
            foreach (var device in devices.Where(device => device.MachineId == machineId))
            {
                var counter = counters.FirstOrDefault(disk => string.Equals(disk.Name, device.Name, StringComparison.OrdinalIgnoreCase))
                              ?? counters.FirstOrDefault(disk => disk.Name?.Split(' ')[0] == device.Name?.Split(' ')[0]);
                if (counter == null)
                {
                    continue;
                }

                var blockSize = device.BlockSize > 0 ? device.BlockSize : DeviceBlockSize;
                var readBlocks = (double)counter.DiskReadBytesPerSecond / blockSize;
                var writeBlocks = (double)counter.DiskWriteBytesPerSecond / blockSize;
                yield return new Entry
                {
                    DeviceId = device.Id,
                    ReadIops = counter.DiskReadsPerSecond,
                    WriteIops = counter.DiskWritesPerSecond,
                    ReadBlocksPerSec = readBlocks,
                    WriteBlocksPerSec = writeBlocks,
                    AverageReadSizeBlocks = counter.DiskReadsPerSecond > 0 ? readBlocks / counter.DiskReadsPerSecond : 0d,
                    AverageWriteSizeBlocks = counter.DiskWritesPerSecond > 0 ? writeBlocks / counter.DiskWritesPerSecond : 0d,
                    // Seconds per transfer, as milliseconds.
                    ReadLatency = counter.AverageDiskSecondsPerRead * 1000d,
                    WriteLatency = counter.AverageDiskSecondsPerWrite * 1000d,
                    AverageQueueDepth = counter.AverageDiskQueueLength,
                    Ticks = newFrame.TimestampTicks
                };
            }
        }

        /// <summary>
        /// KB received and sent per second between the two frames, for each interface of the
        /// machine whose counter is found in both.
        /// </summary>
        public IEnumerable<NetEntry> CalculateNetworkAdapterEntries(int machineId, List<NetworkInterface> networkInterfacesNetworkInterfaceList, PerformanceDataFrame previousFrame, PerformanceDataFrame newFrame)
        {
            if (previousFrame?.NetworkInterfacesMeasurements == null || newFrame.NetworkInterfacesMeasurements == null)
            {
                yield break;
            }

            foreach (var networkInterface in networkInterfacesNetworkInterfaceList.Where(networkInterface => networkInterface.MachineId == machineId))
            {
                var previous = previousFrame.NetworkInterfacesMeasurements.FirstOrDefault(counter => _networkAdapterModel.IsNetworkAdapterMatch(counter, networkInterface.Name, networkInterface.ConfigurationDescription));
                var current = newFrame.NetworkInterfacesMeasurements.FirstOrDefault(counter => _networkAdapterModel.IsNetworkAdapterMatch(counter, networkInterface.Name, networkInterface.ConfigurationDescription));
                if (previous == null || current == null)
                {
                    continue;
                }

                yield return new NetEntry
                {
                    NetworkInterfaceId = networkInterface.Id,
                    ReceivedKbPersec = Rate(previous.BytesReceivedPerSec, current.BytesReceivedPerSec, previous.TimestampPerfTime, current.TimestampPerfTime, current.FrequencyPerfTime) / 1024d,
                    SentKbPersec = Rate(previous.BytesSentPerSec, current.BytesSentPerSec, previous.TimestampPerfTime, current.TimestampPerfTime, current.FrequencyPerfTime) / 1024d,
                    Ticks = newFrame.TimestampTicks
                };
            }
        }

        /// <summary>
        /// Writes the plog report: the stored inventory with the report's version, collector and
        /// times, and the stored performance entries inside its entries element.
        /// </summary>
        public async Task BuildReport(string collectorRunSessionId, string destinationFilePath, DateTime startTime, DateTime endTime, CancellationToken cancellationToken)
        {
            var report = await _fileSystemFacade.GetData<PLog>(_persistenceModel.GetInventoryTemporaryFilePath(), cancellationToken);
            report.Version = $"{Constants.SiokitFile.MajorVersion}.{Constants.SiokitFile.MinorVersion}";
            report.Collector = typeof(SiokitModel).Assembly.GetName().Name;
            report.CollectorVersion = typeof(SiokitModel).Assembly.GetName().Version?.ToString();
            report.LocalStart = startTime.ToString("s", CultureInfo.InvariantCulture);
            report.LocalEnd = endTime.ToString("s", CultureInfo.InvariantCulture);
            report.UtcOffset = ((int)TimeZoneInfo.Local.GetUtcOffset(startTime).TotalMinutes).ToString(CultureInfo.InvariantCulture);
            report.Entries = null;

            var document = Serialize(report, true);
            var end = document.LastIndexOf("</plog>", StringComparison.Ordinal);
            await _fileSystemFacade.Save(destinationFilePath, document.Substring(0, end) + "<entries>", cancellationToken);
            if (await _fileSystemFacade.FileExists(_persistenceModel.GetPerformanceTemporaryFilePath(), cancellationToken))
            {
                await _fileSystemFacade.AppendText(destinationFilePath, "\n", cancellationToken);
                await _fileSystemFacade.AppendTextFile(destinationFilePath, _persistenceModel.GetPerformanceTemporaryFilePath(), cancellationToken);
            }

            await _fileSystemFacade.AppendText(destinationFilePath, "\n</entries>\n</plog>\n", cancellationToken);
        }

        private int NextId() => Interlocked.Increment(ref _lastId);

        private static double Seconds(long previousTimestamp, long currentTimestamp, long frequency)
        {
            return frequency > 0 ? (double)(currentTimestamp - previousTimestamp) / frequency : 0d;
        }

        /// <summary>
        /// Per-second rate of a raw counter between two samples.
        /// </summary>
        private static double Rate(long previousValue, long currentValue, long previousTimestamp, long currentTimestamp, long frequency)
        {
            var seconds = Seconds(previousTimestamp, currentTimestamp, frequency);
            return seconds > 0 ? (currentValue - previousValue) / seconds : 0d;
        }

        private static string Serialize<T>(T value, bool indent)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = indent, IndentChars = string.Empty, NewLineChars = "\n" }))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value, namespaces);
            }

            return text.ToString();
        }
    }
}
