using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Networker3.Exceptions;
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

namespace GartaTro.AssetType.Networker3.Tests
{
    /// <summary>
    /// The config gather runs the way a collection script runs it: the session finds the NETWORKER_3 asset type by its
    /// assembly and gathers from the REST stand-in (Fixtures/networker, https on 127.0.0.1, Basic admin/secret) into the
    /// SaveToFilesystem consumer. One day in one slim window (24 h), pages of 2 items.
    /// </summary>
    public class Networker3AdaptorTests
    {
        private static readonly string Fixtures = Path.Combine(AppContext.BaseDirectory, "Fixtures", "networker");

        private static JObject Config(StandIn server, string password = "secret") => JObject.FromObject(new
        {
            Host = "127.0.0.1",
            Port = server.Port.ToString(),
            Username = "admin",
            Password = password,
            DaysCount = 1,
            SlimRequestStartDurationInHours = 24,
            PageSize = 2
        });

        private static Task<StandIn> Start(string record = null) => record == null
            ? StandIn.StartAsync("--fixtures", Fixtures, "--https", "--user", "admin", "--password", "secret")
            : StandIn.StartAsync("--fixtures", Fixtures, "--https", "--user", "admin", "--password", "secret", "--record", record);

        private static JObject Json(string folder, string file) => JObject.Parse(File.ReadAllText(Path.Combine(folder, file)));

        [Fact]
        public async Task Config_WritesDateSlicedBackupsAndJobsAndServerData()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "networker-" + Guid.NewGuid().ToString("N"))).FullName;
            await using var server = await Start(Path.Combine(dir, "requests"));
            var script = Path.Combine(dir, "script.json");
            File.WriteAllText(script, JsonConvert.SerializeObject(new
            {
                name = "networker",
                consumers = new[] { new { id = "SaveToFilesystem", config = new { Path = Path.Combine(dir, "out") } } },
                collect = new[] { new { id = "NETWORKER_3", config = Config(server), gather = new[] { new { type = "config" } } } }
            }));

            await CollectorOrchestrator.MakeCollectionConfigFromFile(script, new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector())
                .RunAsync(null, CancellationToken.None);

            var folder = Path.Combine(Directory.GetDirectories(Path.Combine(dir, "out")).Single(), "Collection");
            // No devices.json: its request fails (no fixture) and only that one is skipped.
            Assert.Equal(new[] { "backups_1.json", "backups_2.json", "clients.json", "directives.json", "host.json", "jobs_1.json", "license_configuration.json",
                    "licenses.json", "pools.json", "protected_vms.json", "protection_policies.json", "schedules.json", "server_configuration.json",
                    "server_statistics.json", "storagenodes.json", "volumes.json", "wellevex_systems.json" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal(new[] { "b1", "b2" }, Json(folder, "backups_1.json")["backups"].Select(b => (string)b["id"]));
            // b2 sits on the shared boundary and came back on page 2 too: dropped there, count lowered.
            Assert.Equal(new[] { "b3" }, Json(folder, "backups_2.json")["backups"].Select(b => (string)b["id"]));
            Assert.Equal(1, (int)Json(folder, "backups_2.json")["count"]);
            Assert.Equal(new[] { "j1", "j2" }, Json(folder, "jobs_1.json")["jobs"].Select(j => (string)j["id"]));
            Assert.Equal("client1.lab", (string)Json(folder, "clients.json")["clients"][0]["hostname"]);
            Assert.Equal(32, (int)Json(folder, "server_configuration.json")["parallelism"]);
            Assert.Equal("Gold", (string)Json(folder, "protection_policies.json")["protectionPolicies"][0]["name"]);
            Assert.Equal("123-456", (string)Json(folder, "licenses.json")["licenses"][0]["enablerCode"]);
            Assert.Equal("capacity", (string)Json(folder, "license_configuration.json")["licenseConfigs"][0]["name"]);
            Assert.Equal(new JObject { ["count"] = 2 }, Json(folder, "protected_vms.json"));
            Assert.Equal("\"127.0.0.1\"", File.ReadAllText(Path.Combine(folder, "host.json")));

            // One slim request (date field only) per collection over the whole day, then the pages by their own date ranges.
            var requests = File.ReadAllLines(Path.Combine(dir, "requests", "requests.txt")).Select(r => r.Substring(5)).ToArray();
            var day = $"'{DateTime.UtcNow.AddDays(-1):yyyy-MM-dd}T";
            Assert.Single(requests, r => r.StartsWith("GET /nwrestapi/v3/global/backups?fl=saveTime&q=saveTime:[" + day));
            Assert.Single(requests, r => r.StartsWith("GET /nwrestapi/v3/global/jobs?fl=startTime&q=startTime:[" + day));
            Assert.Contains("GET /nwrestapi/v3/global/backups?q=saveTime:['2024-05-01T12:00:00Z'%20TO%20'2024-05-01T12:00:00Z']", requests);
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task Connect_WithWrongPassword_ThrowsInvalidCredentials()
        {
            await using var server = await Start();

            var error = await Assert.ThrowsAsync<Networker3ConnectorException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("NETWORKER_3", Config(server, "wrong"), null, CancellationToken.None));

            Assert.StartsWith("Invalid Username or Password", error.Message);
        }

        [Fact]
        public async Task Connect_ToACertificateOfAnUntrustedCa_FailsUnlessTheConfigIgnoresCertificateErrors()
        {
            var dir = Directory.CreateTempSubdirectory("networker-").FullName;
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures, "--https", "--ca", StandIn.UntrustedCa(dir), "--user", "admin", "--password", "secret");
            var config = Config(server);

            await Assert.ThrowsAsync<Networker3ConnectorException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("NETWORKER_3", config, null, CancellationToken.None));

            config["IgnoreServerCertificateErrors"] = true;
            Assert.NotNull(await new CollectorSession(new MetaConfiguration()).MakeAssetConnection("NETWORKER_3", config, null, CancellationToken.None));
            Directory.Delete(dir, true);
        }
    }
}
