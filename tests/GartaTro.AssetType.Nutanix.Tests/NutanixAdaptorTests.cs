using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.Nutanix.Tests
{
    /// <summary>
    /// The session finds the NUTANIX asset type by its assembly, checks the credentials against the
    /// Prism stand-in (RestStandIn over https on 127.0.0.1 with Basic credentials, trusted through
    /// SSL_CERT_FILE) and gathers into the SaveToFilesystem consumer. ProviderType is given the way
    /// the desktop program names it: V1 for Prism Element (v2/v1 API), V4 for Prism Central (v4 API).
    /// A path that is also a folder (hosts, hosts/h1/stats) is answered from the folder's index.
    /// </summary>
    public class NutanixAdaptorTests : IDisposable
    {
        private const string User = "admin";
        private const string Password = "Nutanix-Test-1";
        private const string V2 = "GET/PrismGateway/services/rest/v2.0/";
        private const string V1 = "GET/PrismGateway/services/rest/v1/";
        private const string V4 = "GET/api/clustermgmt/v4.1/";
        private const string StatsFeature = "03_2023_43945_Nutanix_Stats_Collection";

        private readonly List<string> _folders = new List<string>();

        public void Dispose() => _folders.ForEach(f => Directory.Delete(f, true));

        private string Folder(string prefix)
        {
            var dir = Directory.CreateTempSubdirectory(prefix).FullName;
            _folders.Add(dir);
            return dir;
        }

        private string Fixtures(params (string Path, string Text)[] files)
        {
            var dir = Folder("nutanix-fixtures");
            foreach (var (path, text) in files)
            {
                var file = Path.Combine(dir, path);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, text);
            }
            return dir;
        }

        private static Task<RestStandIn.StandIn> Prism(string fixtures) =>
            RestStandIn.StandIn.StartAsync("--fixtures", fixtures, "--https", "--user", User, "--password", Password);

        private static Task<IAssetAdaptor> Connect(CollectorSession session, int port, string providerType, string password = Password) =>
            session.MakeAssetConnection("NUTANIX",
                JObject.FromObject(new { PrismIp = "127.0.0.1", Port = port.ToString(), Username = User, Password = password, ProviderType = providerType }),
                new Progress<double>(), CancellationToken.None);

        /// <summary>A loopback port that nothing listens on: a connection to it is refused.</summary>
        private static int ClosedPort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Gathers into SaveToFilesystem and returns the folder holding host.json.</summary>
        private async Task<string> Gather(string fixtures, string providerType, bool statsFeature)
        {
            var output = Folder("nutanix-output");
            await using var server = await Prism(fixtures);
            var meta = new MetaConfiguration();
            if (statsFeature) meta.EnabledFeatures.Add(StatsFeature);
            var session = new CollectorSession(meta);

            var adaptor = await Connect(session, server.Port, providerType);
            var files = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);
            await adaptor.GatherAsync(files, new Progress<IProgressDetails>(), CancellationToken.None);
            await files.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);

            return Path.GetDirectoryName(Directory.GetFiles(output, "host.json", SearchOption.AllDirectories).Single());
        }

        private static JToken Read(string folder, string name) => JToken.Parse(File.ReadAllText(Path.Combine(folder, name + ".json")));

        [Theory]
        [InlineData("V1", V2 + "data_at_rest_encryption.json")]
        [InlineData("V4", V4 + "config/clusters.json")]
        public async Task Connect_ChecksTheCredentialsOnTheProvidersEndpoint(string providerType, string validationFixture)
        {
            await using var server = await Prism(Fixtures((validationFixture, "{\"data\":[]}")));
            var session = new CollectorSession(new MetaConfiguration());

            var adaptor = await Connect(session, server.Port, providerType);
            Assert.Equal("127.0.0.1", (string)adaptor.Information["Host"]);
            Assert.Equal(User, (string)adaptor.Information["User"]);

            var error = await Assert.ThrowsAsync<NutanixConnectionException>(() => Connect(session, server.Port, providerType, "wrong"));
            Assert.Equal("Authentication Failed", error.Title);
        }

        [Fact]
        public async Task Connect_ReportsARefusedConnectionAsAConnectionError()
        {
            var port = ClosedPort();
            var session = new CollectorSession(new MetaConfiguration());

            var error = await Assert.ThrowsAsync<NutanixConnectionException>(() => Connect(session, port, "V4"));
            Assert.Equal("Connection Error", error.Title);
        }

        [Fact]
        public async Task Connect_V1_WhenTheHttpsProbeFails_RetriesOverPlainHttpOnPort80()
        {
            var port = ClosedPort();
            await using var http = await RestStandIn.StandIn.StartAsync("--fixtures", Fixtures((V2 + "data_at_rest_encryption.json", "{}")),
                "--port", "80", "--user", User, "--password", Password);

            var adaptor = await Connect(new CollectorSession(new MetaConfiguration()), port, "V1");

            Assert.Equal("127.0.0.1", (string)adaptor.Information["Host"]);
        }

        [Theory]
        [InlineData("V1", V2 + "data_at_rest_encryption.json", V2 + "hosts/index?page=1&count=25.json", V2 + "hosts/index?page=2&count=25.json",
            "grand_total_entities", "entities", "Hosts-List")]
        [InlineData("V4", V4 + "config/clusters?$limit=1.json", V4 + "config/clusters?%24page=0&%24limit=25.json", V4 + "config/clusters?%24page=1&%24limit=25.json",
            "totalAvailableResults", "data", "Cluster-ListV4")]
        public async Task Gather_StopsPagingAtAnEmptyPage(string providerType, string validation, string page1, string page2, string total, string list, string file)
        {
            // The first page counts two items; one is removed before the second page is read.
            var fixtures = Fixtures(
                (validation, "{}"),
                (page1, $"{{\"metadata\":{{\"{total}\":2}},\"{list}\":[{{\"uuid\":\"e1\",\"extId\":\"e1\",\"name\":\"n1\"}}]}}"),
                (page2, $"{{\"metadata\":{{\"{total}\":1}},\"{list}\":[]}}"));

            var folder = await Gather(fixtures, providerType, false);

            Assert.Equal("n1", (string)Assert.Single(Read(folder, file))["name"]);
        }

        [Fact]
        public async Task Gather_PrismCentral_WithoutTheStatsFeature_CollectsNoStats()
        {
            var fixtures = Fixtures(
                (V4 + "config/clusters.json", "{\"data\":[]}"),
                (V4 + "config/clusters?%24page=0&%24limit=25.json", "{\"metadata\":{\"totalAvailableResults\":1},\"data\":[{\"extId\":\"c1\",\"name\":\"pe-1\"}]}"),
                (V4 + "stats/clusters/c1/index.json", "{\"data\":{\"controllerNumIops\":[{\"value\":12}]}}"),
                (V4 + "config/hosts?%24page=0&%24limit=25.json", "{\"metadata\":{\"totalAvailableResults\":1},\"data\":[{\"extId\":\"h1\",\"cluster\":{\"uuid\":\"c1\"}}]}"),
                (V4 + "stats/clusters/c1/hosts/h1.json", "{\"data\":{\"hypervisorCpuUsagePpm\":[{\"value\":300}]}}"));

            var folder = await Gather(fixtures, "V4", false);

            Assert.Equal("pe-1", (string)Assert.Single(Read(folder, "Cluster-ListV4"))["name"]);
            Assert.Empty(Directory.GetFiles(folder, "*StatsV4*"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task Gather_PrismElement_WritesOneFilePerEndpoint(bool statsFeature)
        {
            const string stats = "{\"stats_specific_responses\":[{\"metric\":\"num_iops\",\"values\":[7]}]}";
            var fixtures = Fixtures(
                (V2 + "data_at_rest_encryption.json", "{\"enabled\":false}"),
                // Two pages of one disk each: the first reply's grand total asks for the second.
                (V2 + "disks?page=1&count=25.json", "{\"metadata\":{\"grand_total_entities\":2},\"entities\":[{\"disk_uuid\":\"d1\"}]}"),
                (V2 + "disks?page=2&count=25.json", "{\"metadata\":{\"grand_total_entities\":2},\"entities\":[{\"disk_uuid\":\"d2\"}]}"),
                (V2 + "hosts/index?page=1&count=25.json", "{\"metadata\":{\"grand_total_entities\":1},\"entities\":[{\"uuid\":\"h1\",\"name\":\"node-1\"}]}"),
                (V2 + "hosts/h1/stats.json", stats),
                (V2 + "vms?offset=0&length=25&include_vm_disk_config=true&include_vm_nic_config=true.json",
                    "{\"metadata\":{\"grand_total_entities\":1},\"entities\":[{\"uuid\":\"vm1\",\"name\":\"web\"}]}"),
                (V2 + "flr/vm1/snapshots.json", "[{\"snapshot_uuid\":\"s1\"}]"),
                (V2 + "protection_domains/index?include_deleted=true.json", "{\"entities\":[{\"name\":\"pd1\"}]}"),
                (V2 + "protection_domains/pd1/stats.json", stats),
                // No v2 virtual disks (404), so the v1 fallback collects them; v2 VMs were found, so no v1 VMs.
                (V1 + "virtual_disks?page=1&count=25.json", "{\"metadata\":{\"grandTotalEntities\":1},\"entities\":[{\"uuid\":\"vd1\"}]}"));

            var folder = await Gather(fixtures, "V1", statsFeature);

            Assert.Equal("127.0.0.1", (string)Read(folder, "host"));
            Assert.False((bool)Read(folder, "DataAtRest-Encryption")["enabled"]);
            Assert.Equal(new[] { "d1", "d2" }, Read(folder, "Disks-List").Select(d => (string)d["disk_uuid"]));
            Assert.Equal("node-1", (string)Assert.Single(Read(folder, "Hosts-List"))["name"]);
            Assert.Equal("web", (string)Assert.Single(Read(folder, "VirtualMachines-List"))["name"]);
            Assert.Equal("s1", (string)Assert.Single(Read(folder, "VirtualMachines-Snapshots"))["snapshot_uuid"]);
            Assert.Equal("pd1", (string)Assert.Single(Read(folder, "ProtectionDomains-List"))["name"]);
            Assert.Equal("vd1", (string)Assert.Single(Read(folder, "HypervDisks-List"))["uuid"]);
            Assert.False(File.Exists(Path.Combine(folder, "HypervVms-List.json")));

            Assert.Equal(statsFeature, File.Exists(Path.Combine(folder, "Hosts-Stats.json")));
            if (statsFeature)
            {
                var hostStats = Assert.Single(Read(folder, "Hosts-Stats"));
                Assert.Equal("h1", (string)hostStats["OriginUuid"]);
                Assert.All(hostStats["StatsResult"], r => Assert.Equal(7, (int)r["values"][0]));
                Assert.Equal("pd1", (string)Assert.Single(Read(folder, "ProtectionDomains-Stats"))["OriginName"]);
            }
        }

        [Fact]
        public async Task Gather_PrismCentral_PagesTheV4ListsAndCollectsStats()
        {
            var fixtures = Fixtures(
                (V4 + "config/clusters.json", "{\"data\":[]}"),
                // Two pages; the second cluster is Prism Central itself, which gets no stats.
                (V4 + "config/clusters?%24page=0&%24limit=25.json", "{\"metadata\":{\"totalAvailableResults\":2},\"data\":[{\"extId\":\"c1\",\"name\":\"pe-1\"}]}"),
                (V4 + "config/clusters?%24page=1&%24limit=25.json",
                    "{\"metadata\":{\"totalAvailableResults\":2},\"data\":[{\"extId\":\"c2\",\"name\":\"pc\",\"config\":{\"clusterFunction\":[\"PRISM_CENTRAL\"]}}]}"),
                (V4 + "stats/clusters/c1/index.json", "{\"data\":{\"controllerNumIops\":[{\"value\":12}]}}"),
                (V4 + "config/hosts?%24page=0&%24limit=25.json", "{\"metadata\":{\"totalAvailableResults\":1},\"data\":[{\"extId\":\"h1\",\"cluster\":{\"uuid\":\"c1\"}}]}"),
                (V4 + "stats/clusters/c1/hosts/h1.json", "{\"data\":{\"hypervisorCpuUsagePpm\":[{\"value\":300}]}}"),
                ("GET/api/vmm/v4.1/ahv/config/vms?%24page=0&%24limit=25.json", "{\"metadata\":{\"totalAvailableResults\":1},\"data\":[{\"extId\":\"vm1\",\"name\":\"web\"}]}"));

            var folder = await Gather(fixtures, "V4", true);

            Assert.Equal(new[] { "pe-1", "pc" }, Read(folder, "Cluster-ListV4").Select(c => (string)c["name"]));
            Assert.Equal(12, (int)Read(folder, "Cluster-StatsV4-c1-AVG")["controllerNumIops"][0]["value"]);
            Assert.False(File.Exists(Path.Combine(folder, "Cluster-StatsV4-c2-AVG.json")));
            Assert.Equal(300, (int)Read(folder, "Hosts-StatsV4-h1-AVG")["hypervisorCpuUsagePpm"][0]["value"]);
            Assert.Equal("web", (string)Assert.Single(Read(folder, "VirtualMachines-AHV-ListV4"))["name"]);
            Assert.Empty(Read(folder, "RecoveryPoints-ListV4"));
        }
    }
}
