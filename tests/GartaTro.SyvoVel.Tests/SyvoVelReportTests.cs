using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using GartaTro.ExcelGeneration;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.Controllers.Impl;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.Facades.Impl;
using GartaTro.SyvoVel.Infrastructure.Impl;
using GartaTro.SyvoVel.Models.Impl;
using GartaTro.SyvoVel.Translators.Impl;
using Newtonsoft.Json.Linq;
using Xunit;
using Disk = GartaTro.SyvoVel.DomainObjects.Disk;
using Server = GartaTro.SyvoVel.DomainObjects.Server;

namespace GartaTro.SyvoVel.Tests
{
    /// <summary>
    /// The SyvoVel models put together as the program's container does, over one stored Hyper-V
    /// host (Fixtures/hv01.json, the WmiInformation the WMI asset type gathers) and a WMI connector
    /// answering with the test's records.
    /// </summary>
    [Collection("performance report")]
    public class SyvoVelReportTests : IDisposable
    {
        private const string Nics = "SELECT Name, BytesReceivedPerSec, BytesSentPerSec, Frequency_PerfTime, Timestamp_PerfTime FROM Win32_PerfRawData_Tcpip_NetworkInterface";
        private readonly string _folder = Directory.CreateTempSubdirectory("syvovel").FullName;
        private readonly VoidLogger _log = new VoidLogger();
        private readonly MetaConfiguration _meta = new MetaConfiguration { CollectorId = "collector-7" };
        private readonly RSA _iokitKey = RSA.Create(2048);
        private readonly FileSystemFacade _files;
        private readonly PersistenceModel _persistence;
        private readonly FixtureWmiConnectors _wmi = new FixtureWmiConnectors(new Dictionary<string, JArray>
        {
            [Nics] = JArray.Parse("[{'Name':'Broadcom NetXtreme Gigabit Ethernet'},{'Name':'Intel[R] Ethernet 10G 2P X710'}]"),
            ["SELECT ExecutablePath, KernelModeTime, Name, PageFaults, ProcessId, ReadTransferCount, UserModeTime, WriteTransferCount FROM Win32_Process"] =
                JArray.Parse("[{'ProcessId':4,'Name':'vmms.exe','KernelModeTime':300,'UserModeTime':700,'ReadTransferCount':5000}]"),
            ["SELECT IDProcess, WorkingSetPrivate FROM Win32_PerfRawData_PerfProc_Process"] = JArray.Parse("[{'IDProcess':4,'WorkingSetPrivate':1048576}]")
        });
        private readonly DiskModel _disks;
        private readonly ServerModel _servers;

        public SyvoVelReportTests()
        {
            _meta.Iokit2Key = new System.Net.NetworkCredential(string.Empty, _iokitKey.ExportSubjectPublicKeyInfoPem()).SecurePassword;
            _files = new FileSystemFacade(_log);
            _persistence = new PersistenceModel(_files, new CollectorSession(_meta, _log));
            var wmiFacade = new WmiFacade(_wmi, new NetworkInterfacePerformanceTranslator(), new ProcessorPerformanceTranslator(), new MemoryPerformanceTranslator(), new DiskPerformanceTranslator());
            _disks = new DiskModel(wmiFacade);
            _servers = new ServerModel(_disks, new WmiAdaptorFacade(null), _persistence, _log, new StepProgressHandlerFactory(_log), _wmi, _files);
            _networkAdapters = new NetworkAdapterModel(wmiFacade);
            _processes = new ProcessModel(wmiFacade);
        }

        private readonly NetworkAdapterModel _networkAdapters;
        private readonly ProcessModel _processes;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
            _persistence.ClearAllData(CancellationToken.None).Wait();
        }

        internal static WmiInformation Host() =>
            JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Fixtures", "hv01.json"))).ToObject<WmiInformation>();

        /// <summary>The target as discovery makes it: a volume of disk 0 and the whole disk 1.</summary>
        internal static Server Target() => new Server
        {
            Id = "hv01_5b2r3x3", Name = "HV01", ServerAddress = "hv01.lab.local", CommunicationProtocol = CommunicationProtocol.Wmi, IsHypervisor = true, GuestVirtualMachinesCount = 1,
            Disks = new[] { new Disk { Name = "0 C:", CapacityBytes = 959491518464 }, new Disk { Name = "1", CapacityBytes = 1920383410176, SerialNumber = "SN-DATA" } }
        };

        [Fact]
        public async Task InventoryReport_WritesTheWorkbookOfTheStoredServers()
        {
            await _persistence.AddServerData(Host(), CancellationToken.None);
            var controller = new InventoryReportController(new InventoryReportModel(new ExcelGenerationFacade(new ExcelDocumentGenerator()),
                _disks, new ApplicationModel(), new GpuModel(), _persistence, _servers, new CpuModel()));
            var report = Path.Combine(_folder, "inventory.xlsx");

            await controller.CreateReport(report, "Ana Owner", new List<Server> { Target() }, false, CancellationToken.None);

            using var document = SpreadsheetDocument.Open(report, false);
            var workbook = document.WorkbookPart;
            string[][] Rows(string sheet) => ((WorksheetPart)workbook.GetPartById(workbook.Workbook.Sheets.Elements<Sheet>().Single(s => s.Name == sheet).Id))
                .Worksheet.Descendants<Row>().Select(row => row.Elements<Cell>().Select(cell => cell.CellValue?.Text).ToArray()).ToArray();
            Assert.Contains(Rows("Details"), row => row.SequenceEqual(new[] { "Owner", "Ana Owner" }));
            var server = Rows("Servers").Last();
            Assert.Equal(new[] { "HV01", "Windows Server 2022 Datacenter", "Dell Inc.", "PowerEdge R750", "2", "64" }, server.Take(6));
            Assert.Contains(Rows("Server Disks"), row => row.Take(2).SequenceEqual(new[] { "HV01", "0 C:" }));
            Assert.Contains(Rows("Server Disks"), row => row.Take(2).SequenceEqual(new[] { "HV01", "1" }));
            Assert.Equal("HV01", Rows("Hypervisors").Last()[0]);
            // 959491518464 bytes on C:, 800000000000 free, in GiB.
            Assert.Equal(new[] { "893", "745", "148" }, Rows("Hypervisors").Last().Skip(Array.IndexOf(Rows("Hypervisors")[0], "Local Capacity (GiB)")).Take(3));
            Assert.Contains(Rows("VMs"), row => row.Contains("app-01"));
            Assert.Equal(new[] { "Hyper-V Tools", "Backup Agent" }, Rows("Applications").Where(row => row[0] == "HV01").Select(row => row[1]));
            Assert.Contains(Rows("GPU"), row => row.SequenceEqual(new[] { "HV01", "Windows Server 2022 Datacenter", "Matrox G200eR2", "5B2R3X3" }));
            // The stored collection is cleared once the report is written.
            Assert.False(File.Exists(_persistence.GetDiscoveryTemporaryFilePath()));
        }
        /// <summary>Counters 2 s apart (perf frequency 10 MHz) as the data frame model reads them.</summary>
        internal static PerformanceDataFrame Frame(Server target, DateTime time, long perfTime, long[] coreIdle100Ns, long pagesInput, long bytesReceived) => new PerformanceDataFrame(target, time)
        {
            FreePhysicalMemoryKb = 8388608,
            CpuCoreListMeasurements = coreIdle100Ns.Select(idle => new ProcessorPerformance { PercentProcessorTime = idle, FrequencyPerfTime = 10_000_000, TimestampPerfTime = perfTime }).ToList(),
            MemoryMeasurements = new MemoryPerformance { PagesInputPerSec = pagesInput, FrequencyPerfTime = 10_000_000, TimestampPerfTime = perfTime },
            NetworkInterfacesMeasurements = new List<NetworkInterfacePerformance> { new NetworkInterfacePerformance { Name = "Broadcom NetXtreme Gigabit Ethernet", BytesReceivedPerSec = bytesReceived, FrequencyPerfTime = 10_000_000, TimestampPerfTime = perfTime } },
            FormattedDiskListMeasurements = new List<DiskPerformance> { new DiskPerformance { Name = "0 C:", DiskReadsPerSecond = 100, DiskReadBytesPerSecond = 409600, AverageDiskQueueLength = 2 } }
        };

        [Fact]
        public async Task PerformanceReport_WritesAnEncryptedSiokitWithInventoryAndEntries()
        {
            await _persistence.AddServerData(Host(), CancellationToken.None);
            var files = new SiokitFileModel(_meta, _files, new CryptoFactory(_meta));
            var siokit = new SiokitModel(_persistence, _files, _wmi, _servers, _disks, new CpuModel(), new ApplicationModel(), _processes, _networkAdapters);
            var controller = new PerformanceReportController(new PerformanceReportModel(_persistence, siokit, files,
                new CollectorApiModel(null, new ServerTypeTranslator(), new ValdaFenDataTypeTranslator()), _servers));
            var start = DateTime.Now.AddMinutes(-10);
            var target = Target();
            var context = controller.GetPerformanceReportContext(start, TimeSpan.FromMinutes(10), Path.Combine(_folder, "perf"));

            await controller.StartReportCreation(context, new List<Server> { target }, CancellationToken.None);
            var first = Frame(target, start.AddMinutes(2), 0, new long[] { 0, 0 }, 1000, 0);
            await controller.PublishPerformanceMetrics(context, target, null, first, CancellationToken.None);
            var second = Frame(target, start.AddMinutes(4), 20_000_000, new long[] { 15_000_000, 5_000_000 }, 1600, 2_048_000);
            await controller.PublishPerformanceMetrics(context, target, first, second, CancellationToken.None);
            var results = await controller.EndReportCreation(context, start.AddMinutes(5), false);

            Assert.Equal(OperationResult.Success, results[Operation.PublishDataToFile]);
            var report = Path.Combine(_folder, "perf.siokit");
            Assert.StartsWith("VALDAFEN IOKIT File 2.21\nHMAC256: ", File.ReadAllText(report));
            Assert.Contains("\nKeyID: collector-7\n\n", File.ReadAllText(report));
            var xml = Path.Combine(_folder, "perf.xml");
            await files.Parse(report, xml, new System.Net.NetworkCredential(string.Empty, _iokitKey.ExportRSAPrivateKeyPem()).SecurePassword, CancellationToken.None);
            var plog = XDocument.Load(xml).Root;
            Assert.Equal("2.21", (string)plog.Attribute("version"));
            var machine = plog.Element("machines").Element("machine");
            Assert.Equal(new[] { "HV01", "5B2R3X3", "Wmi" }, new[] { (string)machine.Attribute("name"), (string)machine.Attribute("serviceTag"), (string)machine.Attribute("protocol") });
            Assert.Equal(2, machine.Elements("cpu").Count());
            Assert.Equal("vmms.exe", (string)machine.Element("process").Attribute("name"));
            Assert.Equal(new[] { "0 C:", "1" }, plog.Element("devices").Elements("device").Select(d => (string)d.Attribute("name")));
            Assert.Equal(new[] { "1000", "10000" }, plog.Element("networkInterfaces").Elements().Select(n => (string)n.Attribute("speed")));
            // Second frame against the first: cores 25 % and 75 % busy, 600 pages in 2 s, 2,000 KB in 2 s.
            var entries = plog.Element("entries");
            var machineEntry = entries.Elements("macentry").Last();
            Assert.Equal(new[] { "50", "75", "300" }, new[] { "cpu", "max", "pfs" }.Select(a => (string)machineEntry.Attribute(a)));
            Assert.Equal("1000", (string)entries.Element("netentry").Attribute("rx"));
            var disk = entries.Elements("entry").First();
            Assert.Equal(new[] { "100", "800", "8", "2" }, new[] { "ri", "rbps", "rz", "qd" }.Select(a => (string)disk.Attribute(a)));
            // Only disk 0 has a counter: one entry per frame.
            Assert.Equal(2, entries.Elements("entry").Count());
        }

        [Fact]
        public async Task SiokitFile_WithAlteredContent_IsRefused()
        {
            var files = new SiokitFileModel(_meta, _files, new CryptoFactory(_meta));
            var source = Path.Combine(_folder, "plog.xml");
            File.WriteAllText(source, "<plog version=\"2.21\" />");
            var report = Path.Combine(_folder, "plog.siokit");
            await files.Generate(source, report, CancellationToken.None);
            var bytes = File.ReadAllBytes(report);
            bytes[^1] ^= 0xFF;
            File.WriteAllBytes(report, bytes);

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                files.Parse(report, Path.Combine(_folder, "out.xml"), new System.Net.NetworkCredential(string.Empty, _iokitKey.ExportRSAPrivateKeyPem()).SecurePassword, CancellationToken.None));
            Assert.Equal("Invalid SIOKIT file", error.Message);
        }
    }
}
