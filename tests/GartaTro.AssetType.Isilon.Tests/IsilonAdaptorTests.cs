using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Isilon.Exceptions;
using GartaTro.AssetType.Isilon.Models;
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

namespace GartaTro.AssetType.Isilon.Tests
{
    /// <summary>
    /// Each job runs the way a collection script runs it: the session finds the ISILON asset type by
    /// its assembly, gathers from the REST stand-in (Fixtures/isilon, over https on 127.0.0.1) into
    /// the SaveToFilesystem consumer, which writes the files checked here.
    /// </summary>
    public class IsilonAdaptorTests
    {
        private static string Fixtures(string name) => Path.Combine(AppContext.BaseDirectory, "Fixtures", name);

        private static JObject Config(StandIn server, string password = "secret") => JObject.FromObject(new
        {
            Host = "127.0.0.1",
            Port = server.Port,
            Username = "admin",
            Password = password,
            IgnoreServerCertificateErrors = true
        });

        /// <summary>Runs one gather through the orchestrator; returns the adaptor's Collection folder.</summary>
        private static async Task<string> Collect(StandIn server, string dir, object gather)
        {
            var script = Path.Combine(dir, "script.json");
            File.WriteAllText(script, JsonConvert.SerializeObject(new
            {
                name = "isilon",
                consumers = new[] { new { id = "SaveToFilesystem", config = new { Path = Path.Combine(dir, "out") } } },
                collect = new[] { new { id = "ISILON", config = Config(server), gather = new[] { gather } } }
            }));
            var collection = CollectorOrchestrator.MakeCollectionConfigFromFile(script, new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector());
            await collection.RunAsync(null, CancellationToken.None);
            return Path.Combine(Directory.GetDirectories(Path.Combine(dir, "out")).Single(), "Collection");
        }

        private static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "isilon-" + Guid.NewGuid().ToString("N"))).FullName;

        private static JObject Json(string folder, string file) => JObject.Parse(File.ReadAllText(Path.Combine(folder, file)));

        [Fact]
        public async Task Config_LogsInAndWritesClusterNodesSnapshotPagesStatisticsPoolsAndPatches()
        {
            var dir = TempDir();
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("isilon"), "--https", "--record", Path.Combine(dir, "requests"));

            var folder = await Collect(server, dir, new { type = "config" });

            Assert.Equal(new[] { "ClusterConfig.json", "ClusterConfig_SnapshotSummary.json", "ClusterStatistics.json", "HDD_ClusterStatistics.json",
                    "NodeConfig_1.json", "NodeConfig_3.json", "Patches.json", "SSD_ClusterStatistics.json", "Snapshot0.json", "Snapshot1.json", "StoragePools.json" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal("isi-lab", (string)Json(folder, "ClusterConfig.json")["name"]);
            Assert.Equal("SN-3", (string)Json(folder, "NodeConfig_3.json")["nodes"][0]["serial_number"]);
            Assert.Equal("snap-a", (string)Json(folder, "Snapshot0.json")["snapshots"][0]["name"]);
            Assert.Equal("snap-b", (string)Json(folder, "Snapshot1.json")["snapshots"][0]["name"]);
            Assert.Equal(1000, (int)Json(folder, "SSD_ClusterStatistics.json")["stats"][0]["value"]);
            Assert.Equal(5000, (int)Json(folder, "HDD_ClusterStatistics.json")["stats"][0]["value"]);
            Assert.Equal(200, (int)Json(folder, "ClusterStatistics.json")["stats"][0]["value"]);
            Assert.Equal("pool-1", (string)Json(folder, "StoragePools.json")["storagepools"][0]["name"]);
            Assert.Equal("patch-1", (string)Json(folder, "Patches.json")["patches"][0]["name"]);

            // One session login (the first request) with the platform service, and the second page asked by its resume token.
            var requests = File.ReadAllLines(Path.Combine(dir, "requests", "requests.txt"));
            Assert.Equal("0001 POST /session/1/session", requests[0]);
            Assert.Single(requests, r => r.Contains("/session/1/session"));
            Assert.Contains(requests, r => r.EndsWith("GET /platform/3/snapshot/snapshots?resume=page-2"));
            var login = JObject.Parse(File.ReadAllText(Path.Combine(dir, "requests", "0001.body")));
            Assert.Equal(("admin", "secret", "platform"), ((string)login["username"], (string)login["password"], (string)login["services"][0]));
            // Every request after the login carries the isicsrf cookie's token and the session Referer.
            Assert.All(Enumerable.Range(2, requests.Length - 1), n => Assert.Superset(new[] { "X-CSRF-Token: csrf-1", "Referer: " + server.BaseAddress + "session/1/session" }.ToHashSet(),
                File.ReadAllLines(Path.Combine(dir, "requests", n.ToString("D4") + ".headers")).ToHashSet()));
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task Performance_SamplesStatisticsIntoPerfConfig()
        {
            var dir = TempDir();
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("isilon"), "--https");

            var folder = await Collect(server, dir, new { type = "configAndPerformance", options = new { DurationInSeconds = 1 } });

            Assert.True(File.Exists(Path.Combine(folder, "ClusterConfig.json")));
            var perf = Json(folder, "perfconfig.json").ToObject<PerfConfig>();
            Assert.Equal("isi-lab", perf.ClusterName);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 14, 50), perf.CollectionStart);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 15, 5), perf.CollectionEnd);
            var node1 = perf.NodeStats.Single(n => n.NodeId == 1);
            var node3 = perf.NodeStats.Single(n => n.NodeId == 3);
            Assert.Equal(2, perf.NodeStats.Count);
            Assert.Equal((10L, 7L, 3L, 0L, 30L, 30L), (node1.OperationsTotal, node1.OperationsWrite, node1.OperationsNamespaceRead, node1.OperationsCreate, node1.HighestCacheAge, node1.LowestCacheAge));
            Assert.Equal((5L, 5L, 50L), (node3.OperationsTotal, node3.OperationsCreate, node3.HighestCacheAge));
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task Performance_ShortRun_WritesARecordWithTheSampledRateAndClients()
        {
            var dir = TempDir();
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("isilon"), "--https");

            // Two samples five seconds apart, well inside the first two-minute window.
            var folder = await Collect(server, dir, new { type = "configAndPerformance", options = new { DurationInSeconds = 7 } });

            var record = Json(folder, "perf1.json")["Records"].Single();
            Assert.Equal((1000, 4), ((int)record["i"], (int)record["a"]));
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task Connect_WithWrongPassword_ThrowsInvalidCredentials()
        {
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("isilon-denied"), "--https");

            var error = await Assert.ThrowsAsync<IsilonConnectorException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("ISILON", Config(server, "wrong"), null, CancellationToken.None));

            Assert.StartsWith("Invalid Username or Password", error.Message);
        }
    }
}
