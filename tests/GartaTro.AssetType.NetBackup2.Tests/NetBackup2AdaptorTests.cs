using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.NetBackup2.Exceptions;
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

namespace GartaTro.AssetType.NetBackup2.Tests
{
    /// <summary>
    /// The gather runs the way a collection script runs it: the session finds the NETBACKUP_2 asset type by its assembly
    /// and gathers from the REST stand-in into the SaveToFilesystem consumer. The adaptor's port is fixed at 1556, so the
    /// stand-in listens there (https on 127.0.0.1); both tests stay in this one class so they never bind it at once.
    /// </summary>
    public class NetBackup2AdaptorTests
    {
        private static string Fixtures(string name) => Path.Combine(AppContext.BaseDirectory, "Fixtures", name);

        private static JObject Config(string password = "secret") =>
            JObject.FromObject(new { Host = "127.0.0.1", Username = "admin", Password = password, PageSize = 2 });

        private static JObject Json(string folder, string file) => JObject.Parse(File.ReadAllText(Path.Combine(folder, file)));

        [Fact]
        public async Task Config_LogsInGathersServerDataAndPagedListsThenLogsOut()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "netbackup-" + Guid.NewGuid().ToString("N"))).FullName;
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("netbackup"), "--https", "--port", "1556", "--record", Path.Combine(dir, "requests"));
            var script = Path.Combine(dir, "script.json");
            File.WriteAllText(script, JsonConvert.SerializeObject(new
            {
                name = "netbackup",
                consumers = new[] { new { id = "SaveToFilesystem", config = new { Path = Path.Combine(dir, "out") } } },
                collect = new[] { new { id = "NETBACKUP_2", config = Config(), gather = new[] { new { type = "config" } } } }
            }));

            await CollectorOrchestrator.MakeCollectionConfigFromFile(script, new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector())
                .RunAsync(null, CancellationToken.None);

            var folder = Path.Combine(Directory.GetDirectories(Path.Combine(dir, "out")).Single(), "Collection");
            Assert.Equal(new[] { "admin_jobs_1.json", "catalog_images_1.json", "catalog_images_2.json", "config_hosts.json", "config_retention_levels.json",
                    "host.json", "licensing_capacity.json", "security_server_info.json", "storage_disk_pools_1.json", "storage_disk_pools_2.json" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal("nbu-lab", (string)Json(folder, "security_server_info.json")["masterServer"]);
            Assert.Equal(12.5, (double)Json(folder, "licensing_capacity.json")["data"][0]["attributes"]["totalCapacityTB"]);
            Assert.Equal("client1.lab", (string)Json(folder, "config_hosts.json")["hosts"][0]["hostName"]);
            Assert.Equal(7, (int)Json(folder, "config_retention_levels.json")["data"][0]["attributes"]["retentionPeriod"]);
            Assert.Equal("dp3", (string)Json(folder, "storage_disk_pools_2.json")["data"][0]["id"]);
            Assert.Equal("img1", (string)Json(folder, "catalog_images_2.json")["data"][0]["id"]);
            Assert.Equal("1001", (string)Json(folder, "admin_jobs_1.json")["data"][0]["id"]);

            // Login first (with the config's user), logout last; pages asked by offset, images and jobs since DaysCount (60) days ago.
            var requests = File.ReadAllLines(Path.Combine(dir, "requests", "requests.txt")).Select(r => r.Substring(5)).ToArray();
            var login = JObject.Parse(File.ReadAllText(Path.Combine(dir, "requests", "0001.body")));
            Assert.Equal(("POST /netbackup/login", "admin", "secret"), (requests[0], (string)login["username"], (string)login["password"]));
            Assert.Equal("POST /netbackup/logout", requests.Last());
            Assert.All(requests, r => Assert.DoesNotContain("//", r));
            Assert.Contains("GET /netbackup/storage/disk-pools?page%5Blimit%5D=2&page%5Boffset%5D=2", requests);
            var since = $"{DateTime.UtcNow.AddDays(-60):yyyy-MM-dd}T";
            Assert.Single(requests, r => r.StartsWith("GET /netbackup/catalog/images?page%5Blimit%5D=2&page%5Boffset%5D=2&filter=backupTime%20ge%20" + since));
            Assert.Single(requests, r => r.StartsWith("GET /netbackup/admin/jobs?page%5Blimit%5D=2&page%5Boffset%5D=0&filter=startTime%20ge%20" + since));
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task Config_WhenARequestFails_StillLogsOut()
        {
            var dir = Path.Combine(Path.GetTempPath(), "netbackup-" + Guid.NewGuid().ToString("N"));
            var fixtures = StandIn.CopyFixtures(Fixtures("netbackup"), Path.Combine(dir, "fixtures"));
            File.Delete(Path.Combine(fixtures, "GET/netbackup/config/hosts.json"));
            await using var server = await StandIn.StartAsync("--fixtures", fixtures, "--https", "--port", "1556", "--record", Path.Combine(dir, "requests"));
            var adaptor = await new CollectorSession(new MetaConfiguration()).MakeAssetConnection("NETBACKUP_2", Config(), null, CancellationToken.None);

            await Assert.ThrowsAsync<NetBackup2ConnectorException>(() => adaptor.Gather("config", null, null, CancellationToken.None));

            Assert.Equal("POST /netbackup/logout", File.ReadAllLines(Path.Combine(dir, "requests", "requests.txt")).Last().Substring(5));
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task Connect_WithWrongPassword_ThrowsInvalidCredentials()
        {
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("netbackup-denied"), "--https", "--port", "1556");

            var error = await Assert.ThrowsAsync<NetBackup2ConnectorException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("NETBACKUP_2", Config("wrong"), null, CancellationToken.None));

            Assert.StartsWith("Invalid Username or Password", error.Message);
        }
    }
}
