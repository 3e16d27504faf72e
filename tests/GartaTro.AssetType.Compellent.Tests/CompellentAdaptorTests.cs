using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Compellent.Exceptions;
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

namespace GartaTro.AssetType.Compellent.Tests
{
    /// <summary>
    /// Each job runs the way a collection script runs it: the session finds the COMPELLENT asset
    /// type by its assembly and gathers from the REST stand-in (Fixtures/compellent: a storage
    /// manager with two storage centers, https on 127.0.0.1, Basic credentials admin/secret) into
    /// the SaveToFilesystem consumer.
    /// </summary>
    public class CompellentAdaptorTests
    {
        private static string Fixtures(string name) => Path.Combine(AppContext.BaseDirectory, "Fixtures", name);

        private static Task<StandIn> Serve(string fixtures, params string[] more) =>
            StandIn.StartAsync(new[] { "--fixtures", Fixtures(fixtures), "--https", "--user", "admin", "--password", "secret" }.Concat(more).ToArray());

        private static JObject Config(StandIn server, string password = "secret") => JObject.FromObject(new
        {
            Host = "127.0.0.1",
            Port = server.Port,
            Username = "admin",
            Password = password,
            IgnoreServerCertificateErrors = true
        });

        private static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "compellent-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public async Task ScConfig_GathersTheSelectedStorageCenterResourcesUsageAndHistoricalIo()
        {
            var dir = TempDir();
            await using var server = await Serve("compellent", "--record", Path.Combine(dir, "requests"));
            var script = Path.Combine(dir, "script.json");
            File.WriteAllText(script, JsonConvert.SerializeObject(new
            {
                name = "compellent",
                consumers = new[] { new { id = "SaveToFilesystem", config = new { Path = Path.Combine(dir, "out") } } },
                collect = new[] { new { id = "COMPELLENT", config = Config(server), gather = new[] { new { type = "scConfig", options = new { ScInstanceId = "202" } } } } }
            }));

            await CollectorOrchestrator.MakeCollectionConfigFromFile(script, new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector())
                .RunAsync(null, CancellationToken.None);

            var folder = Path.Combine(Directory.GetDirectories(Path.Combine(dir, "out")).Single(), "Collection");
            JToken Json(string file) => JToken.Parse(File.ReadAllText(Path.Combine(folder, file)));
            Assert.Equal(new[]
                {
                    "FluidFsCluster_list.json", "FluidFsNasVolume_F1_list.json", "ScController_202.c_perf.json", "ScController_list.json",
                    "ScControllerPortFibreChannelConfiguration_list.json", "ScControllerPortIscsiConfiguration_list.json", "ScControllerPortType_202.pt_perf.json",
                    "ScControllerPortType_list.json", "ScControllerPort_list.json", "ScDataReductionProfile_list.json", "ScDiskClass_list.json", "ScDisk_list.json",
                    "ScEnclosure_list.json", "ScLiveVolume_list.json", "ScReplay_list.json", "ScStorageTypeTier_202.t1_StorageUsage.json", "ScStorageTypeTier_list.json",
                    "ScVolumeConfiguration_list.json", "ScVolume_202.101_StorageUsage.json", "ScVolume_202.101_perf.json", "ScVolume_list.json",
                    "StorageCenter_202_StorageUsage.json", "StorageCenter_list.json"
                }.OrderBy(f => f, StringComparer.Ordinal),
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal("100 GB", (string)Json("StorageCenter_202_StorageUsage.json")["allocatedSpace"]);
            Assert.Equal(33, (int)Json("ScVolume_202.101_perf.json")[0]["readIops"]);
            Assert.Equal(2, Json("ScDisk_list.json").Count());
            // Optional resources the manager does not serve are written as empty lists.
            Assert.Empty(Json("ScLiveVolume_list.json"));
            Assert.Equal("nas-1", (string)Json("FluidFsNasVolume_F1_list.json")[0]["name"]);

            var requests = File.ReadAllLines(Path.Combine(dir, "requests", "requests.txt")).Select(r => r.Substring(5)).ToArray();
            Assert.Equal("POST /api/rest/ApiConnection/Login", requests[0]);
            // Every storage center list asks for the selected storage center only.
            Assert.All(requests.Where(r => r.StartsWith("GET /api/rest/StorageCenter/Sc") && !r.Contains("StorageUsage/")), r => Assert.EndsWith("?ScSerialNumber=202", r));
            var perf = File.ReadAllLines(Path.Combine(dir, "requests", "requests.txt")).Single(r => r.EndsWith("POST /api/rest/StorageCenter/ScVolume/202.101/GetHistoricalIoUsage"));
            var filter = JObject.Parse(File.ReadAllText(Path.Combine(dir, "requests", perf.Substring(0, 4) + ".body")));
            Assert.Equal(("LastWeek", true), ((string)filter["HistoricIndex"], (bool)filter["IncludeIo"]));
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task ScConfig_GatheredTwiceOnOneConnection_WritesTheListsBothTimes()
        {
            await using var server = await Serve("compellent");
            var adaptor = await new CollectorSession(new MetaConfiguration()).MakeAssetConnection("COMPELLENT", Config(server), null, CancellationToken.None);
            var options = JObject.FromObject(new { ScInstanceId = "202" });

            await adaptor.Gather("scConfig", options, null, CancellationToken.None);
            var second = await adaptor.Gather("scConfig", options, null, CancellationToken.None);

            Assert.Contains(second, e => e.Name == "Collection/ScDisk_list.json");
        }

        [Fact]
        public async Task Connect_WithWrongPassword_ThrowsInvalidCredentials()
        {
            await using var server = await Serve("compellent");

            var error = await Assert.ThrowsAsync<CompellentConnectorException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("COMPELLENT", Config(server, "wrong"), null, CancellationToken.None));

            Assert.StartsWith("Invalid Username or Password", error.Message);
        }

        [Fact]
        public async Task Connect_ToAStorageCenterInsteadOfTheManager_IsRejected()
        {
            await using var server = await Serve("compellent-sc");

            var error = await Assert.ThrowsAsync<CompellentConnectorException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("COMPELLENT", Config(server), null, CancellationToken.None));

            Assert.Contains("Provider: StorageCenter v7.4", error.Message);
        }
    }
}
