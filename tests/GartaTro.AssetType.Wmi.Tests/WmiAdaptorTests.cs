using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.Configuration;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.Wmi.Tests
{
    /// <summary>
    /// WMI itself cannot run here: the session discovers the WMI asset type by its assembly, and
    /// its adaptor is made on that asset type with a connector answering from the fixture (the
    /// seam WmiAdaptor offers), then gathers into the SaveToFilesystem consumer.
    /// </summary>
    public class WmiAdaptorTests
    {
        private static readonly IProgress<IProgressDetails> NoProgress = new Progress<IProgressDetails>();
        private readonly CollectorSession _session = new CollectorSession(new MetaConfiguration());

        private static JObject Fixture() =>
            JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Fixtures", "hyperv-cluster-node.json")));

        private async Task<WmiAdaptor> Connect(FixtureWmiConnector connector)
        {
            var assetType = _session.GetAssetType("WMI");
            Assert.Equal(typeof(WmiConfig), assetType.ContractSchema.ConfigClass);
            var adaptor = new WmiAdaptor(assetType, new WmiConfig { Host = "hv01.lab.local", User = "LAB\\collector" }, connector);
            await adaptor.Initialize(NoProgress, CancellationToken.None);
            return adaptor;
        }

        [Fact]
        public async Task Gather_WritesTargetInfoOfAHyperVClusterNode()
        {
            var adaptor = await Connect(new FixtureWmiConnector(Fixture()));
            var output = Directory.CreateTempSubdirectory("wmi-output").FullName;
            var files = await _session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);

            await adaptor.GatherAsync(files, NoProgress, CancellationToken.None);
            await files.CommitAsync(NoProgress, CancellationToken.None, default);

            var file = Directory.GetFiles(output, "TargetInfo.json", SearchOption.AllDirectories).Single();
            Assert.Equal("Collection", Path.GetFileName(Path.GetDirectoryName(file)));
            var info = JObject.Parse(File.ReadAllText(file)).ToObject<WmiInformation>();
            Assert.Equal("hv01.lab.local", info.Host);
            Assert.Equal("LAB\\collector", info.User);
            Assert.Equal("5B2R3X3", info.SerialNumber);
            Assert.Equal("Windows Server 2022 Datacenter", info.OperatingSystem.Caption);
            Assert.Equal(274877906944UL, info.ComputerSystem.TotalPhysicalMemory);
            Assert.Equal(new[] { 32, 32 }, info.Processor.Select(p => p.NumberOfCores));
            Assert.False(info.IsVirtualMachine);
            // Both uninstall views are read.
            Assert.Equal(new[] { "Hyper-V Tools", "Backup Agent" }, info.InstalledApps.Select(a => a.Name));
            Assert.Equal("C:", info.LogicalDisk.Single().DeviceID);
            Assert.Equal("HV01", info.VmInfo.HostingComputerSystems.Single().Name);
            // Each VM carries its own storage; a VM without summary data has none.
            var app = info.VmInfo.VirtualMachines.Single(vm => vm.ElementName == "app-01");
            Assert.Equal(4, app.Summary.Single().NumberOfProcessors);
            Assert.Equal("1734c6e8-3154-4dda-ba5f-a874cc483422", app.VirtualSystem.Single().SecureBootTemplateId);
            Assert.Equal(512L * 2097152, app.LogicalDiskInfo.Sum(d => d.BlockSize * d.NumberOfBlocks));
            Assert.Equal(42949672960L, app.StorageState.Single().FileSize);
            Assert.Null(info.VmInfo.VirtualMachines.Single(vm => vm.ElementName == "tmpl-02").Summary);
            Assert.Equal("app-01", info.VmInfo.VmStorage.Single().summary.Single().ElementName);
            Assert.Equal("HVCLU", info.ClusterInformation.ClusterName);
            Assert.Equal("hvclu.lab.local", info.ClusterInformation.ClusterFullyQualifiedDomainName);
            Assert.Equal("hv01.lab.local", info.ClusterInformation.NodeFullyQualifiedDomainName);
            Assert.Equal(new[] { "HV01", "HV02" }, info.ClusterInformation.ClusterNodes);
            Assert.Equal(2199023255552L, info.ClusterInformation.ClusterDisk.Single().Size);

            Directory.Delete(output, true);
        }

        [Fact]
        public async Task Query_StandaloneVirtualMachine_HasNoClusterAndNoGuests()
        {
            var fixture = Fixture();
            var queries = (JObject)fixture["queries"];
            queries.Remove("SELECT Name, Fqdn FROM MSCluster_Cluster");
            queries["SELECT * FROM Msvm_ComputerSystem WHERE Caption = 'Virtual Machine'"] = new JArray();
            queries["SELECT * FROM Win32_ComputerSystem"][0]["Model"] = "Virtual Machine";
            var connector = new FixtureWmiConnector(fixture);
            var adaptor = await Connect(connector);

            // The way the discovery orchestrator asks for the inventory.
            var info = await adaptor.QueryAsync<WmiInformation>(null, NoProgress, CancellationToken.None);

            Assert.True(info.IsVirtualMachine);
            Assert.Null(info.ClusterInformation);
            Assert.DoesNotContain(connector.Queries, q => q.Query == "SELECT * FROM MSCluster_Node");
            Assert.Null(info.VmInfo.VirtualMachines);
            Assert.Null(info.VmInfo.VmStorage);
        }

        [Fact]
        public async Task FreeQuery_RunsTheCallersQueryInItsScope()
        {
            var connector = new FixtureWmiConnector(Fixture());
            var adaptor = await Connect(connector);

            var rows = await adaptor.QueryAsync<JArray>(new WmiQuery { Scope = @"root\cimv2", Query = "SELECT * FROM Win32_VideoController", MaxRecords = 5 }, NoProgress, CancellationToken.None);

            Assert.Equal("Matrox G200eR2", (string)rows.Single()["Name"]);
            Assert.Equal((@"root\cimv2", "SELECT * FROM Win32_VideoController", 5u), connector.Queries.Last());
        }
    }
}
