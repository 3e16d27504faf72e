using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.PowerStore.Helper;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Orchestrator;
using GartaTro.Collector.Next.Session;
using GartaTro.Collector.Telemetry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestStandIn;
using Xunit;

namespace GartaTro.AssetType.PowerStore.Tests
{
    /// <summary>
    /// Each job runs the way a collection script runs it: the session finds the POWERSTORE asset
    /// type by its assembly and gathers from the REST stand-in (Fixtures/powerstore, https on
    /// 127.0.0.1, Basic credentials admin/secret) into the SaveToFilesystem consumer.
    /// </summary>
    public class PowerStoreAdaptorTests
    {
        private static string Fixtures(string name) => Path.Combine(AppContext.BaseDirectory, "Fixtures", name);

        private static Task<StandIn> Serve(string fixtures, params string[] more) =>
            StandIn.StartAsync(new[] { "--fixtures", Fixtures(fixtures), "--https", "--user", "admin", "--password", "secret" }.Concat(more).ToArray());

        private static JObject Config(StandIn server, string password = "secret") => JObject.FromObject(new
        {
            Host = "127.0.0.1:" + server.Port,
            Username = "admin",
            Password = password,
            IgnoreServerCertificateErrors = true,
            MaxRecordsPerRequest = 2
        });

        private static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "powerstore-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public async Task Config_PagesResourcesAndGathersSpaceMetricsAndMetricsArchives()
        {
            var dir = TempDir();
            await using var server = await Serve("powerstore", "--record", Path.Combine(dir, "requests"));
            var script = Path.Combine(dir, "script.json");
            File.WriteAllText(script, JsonConvert.SerializeObject(new
            {
                name = "powerstore",
                consumers = new[] { new { id = "SaveToFilesystem", config = new { Path = Path.Combine(dir, "out") } } },
                collect = new[] { new { id = "POWERSTORE", config = Config(server), gather = new[] { new { type = "config" } } } }
            }));

            await CollectorOrchestrator.MakeCollectionConfigFromFile(script, new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector())
                .RunAsync(null, CancellationToken.None);

            var folder = Path.Combine(Directory.GetDirectories(Path.Combine(dir, "out")).Single(), "Collection");
            string Text(string file) => File.ReadAllText(Path.Combine(folder, file));
            // 206 asks for the next page; 200 ends the paging.
            Assert.Equal(new[] { "v1", "v2" }, JArray.Parse(Text("volume.json")).Select(v => (string)v["id"]));
            Assert.Equal("v3", (string)JArray.Parse(Text("volume_1.json")).Single()["id"]);
            Assert.False(File.Exists(Path.Combine(folder, "volume_2.json")));
            foreach (var file in new[] { "software_installed", "appliances", "file_system", "host", "hardware", "nas_server", "nfs_server", "cluster", "virtual_volume", "ip_port", "fc_port", "eth_port", "alert" })
                Assert.True(File.Exists(Path.Combine(folder, file + ".json")), file);
            Assert.Equal("A1", (string)JArray.Parse(Text("appliances.json")).Single()["id"]);
            Assert.Equal(1000, (int)JArray.Parse(Text("metrics_by_cluster.json")).Single()["logical_used"]);
            Assert.True(File.Exists(Path.Combine(folder, "metrics_by_appliance_A1.json")));
            Assert.True(File.Exists(Path.Combine(folder, "metrics_by_file_system_fs1.json")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Fixtures("powerstore"), "GET/api/rest/metrics_archive/arc-1/download")),
                File.ReadAllBytes(Path.Combine(folder, "arc-1_support_metrics.tgz")));

            // The space metrics asked for: the cluster, each appliance and (4.1+) each file system.
            var requests = File.ReadAllLines(Path.Combine(dir, "requests", "requests.txt"));
            var metrics = requests.Where(r => r.EndsWith("POST /api/rest/metrics/generate?offset=0&limit=2"))
                .Select(r => JObject.Parse(File.ReadAllText(Path.Combine(dir, "requests", r.Substring(0, 4) + ".body"))))
                .Select(body => (string)body["entity"] + ":" + (string)body["entity_id"]);
            Assert.Equal(new[] { "space_metrics_by_cluster:0", "space_metrics_by_appliance:A1", "space_metrics_by_file_system:fs1" }, metrics);
            Assert.Contains(requests, r => r.EndsWith("GET /api/rest/alert?state=neq.CLEARED&select=*&offset=0&limit=2"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task Connect_WithWrongPassword_ThrowsInvalidCredentials()
        {
            await using var server = await Serve("powerstore");

            var error = await Assert.ThrowsAsync<PowerStoreConnectorException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("POWERSTORE", Config(server, "wrong"), null, CancellationToken.None));

            Assert.StartsWith("Invalid Username or Password", error.Message);
        }

        [Fact]
        public async Task Connect_WithBlankHost_IsRefusedWithoutFailingWhenFinalized()
        {
            var error = await Record.ExceptionAsync(() => new CollectorSession(new MetaConfiguration()).MakeAssetConnection("POWERSTORE",
                JObject.FromObject(new { Host = "", Username = "admin", Password = "secret" }), null, CancellationToken.None));

            Assert.NotNull(error);
            // The connector refused in its constructor is finalized here; a throw there ends the process.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact]
        public async Task Connect_ToReleaseAboveFour_IsRejected()
        {
            await using var server = await Serve("powerstore-v5");

            var error = await Assert.ThrowsAsync<PowerStoreConnectorException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("POWERSTORE", Config(server), null, CancellationToken.None));

            Assert.Equal("PowerStore v5.0+ is not supported yet.", error.Message);
        }
    }
}
