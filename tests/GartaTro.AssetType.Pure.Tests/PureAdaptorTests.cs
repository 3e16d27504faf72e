using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Pure.Config;
using GartaTro.AssetType.Pure.Exception;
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

namespace GartaTro.AssetType.Pure.Tests
{
    /// <summary>
    /// The session finds the PURE asset type by its assembly and gathers from the REST stand-in
    /// (https on 127.0.0.1) into the SaveToFilesystem consumer.
    /// </summary>
    public class PureAdaptorTests
    {
        private static string Fixtures(string name) => Path.Combine(AppContext.BaseDirectory, "Fixtures", name);

        private static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pure-" + Guid.NewGuid().ToString("N"))).FullName;

        private static object LegacyConfig(StandIn server) => new
        {
            Host = "127.0.0.1:" + server.Port,
            Username = "pureuser",
            Password = "secret",
            IgnoreServerCertificateErrors = true,
            ProviderType = "V1"
        };

        private static string CollectionFolder(string output) => Path.Combine(Directory.GetDirectories(output).Single(), "Collection");

        [Fact]
        public async Task Config_WithUserAndPassword_WritesOneFilePerResource()
        {
            var dir = TempDir();
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("pure-legacy"), "--https", "--record", Path.Combine(dir, "requests"));
            var script = Path.Combine(dir, "script.json");
            File.WriteAllText(script, JsonConvert.SerializeObject(new
            {
                name = "pure",
                consumers = new[] { new { id = "SaveToFilesystem", config = new { Path = Path.Combine(dir, "out") } } },
                collect = new[] { new { id = "PURE", config = LegacyConfig(server), gather = new[] { new { type = "config" } } } }
            }));

            await CollectorOrchestrator.MakeCollectionConfigFromFile(script, new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector())
                .RunAsync(null, CancellationToken.None);

            var folder = CollectionFolder(Path.Combine(dir, "out"));
            // 1.19 is the newest 1.x version the array offers (not 1.2, not 2.4).
            Assert.Equal(new[] { "vol1", "vol2" }, JArray.Parse(File.ReadAllText(Path.Combine(folder, "volumes.json"))).Select(v => (string)v["name"]));
            Assert.Equal(1000, (int)JObject.Parse(File.ReadAllText(Path.Combine(folder, "array_space.json")))["capacity"]);
            foreach (var file in new[] { "array", "controllers", "hosts", "host_groups", "ports", "drives" })
                Assert.True(File.Exists(Path.Combine(folder, file + ".json")), file);

            // The API token comes from the user's credentials and opens the session.
            var requests = File.ReadAllLines(Path.Combine(dir, "requests", "requests.txt"));
            string Body(string request) => File.ReadAllText(Path.Combine(dir, "requests", requests.Single(r => r.EndsWith(request)).Substring(0, 4) + ".body"));
            Assert.Equal("secret", (string)JObject.Parse(Body("POST /api/1.19/auth/apitoken"))["password"]);
            Assert.Equal("token-1", (string)JObject.Parse(Body("POST /api/1.19/auth/session"))["api_token"]);
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task Connect_WithWrongPassword_ThrowsPureAuthenticationException()
        {
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("pure-refused"), "--https");

            await Assert.ThrowsAsync<PureAuthenticationException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("PURE", JObject.FromObject(LegacyConfig(server)), null, CancellationToken.None));
        }

        /// <summary>
        /// As the connection screen does it for V2: a typed PureConfig with the generated key pair,
        /// then the configAndPerformance gather with the options as JSON.
        /// </summary>
        [Fact]
        public async Task ConfigAndPerformance_WithSignedToken_JoinsPagesAndWritesPerformance()
        {
            var dir = TempDir();
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("pure-v2"), "--https", "--record", Path.Combine(dir, "requests"));
            var keys = Encryption.GenerateRsaKeyPair();
            var session = new CollectorSession(new MetaConfiguration());

            var adaptor = await session.MakeAssetConnectionAsync(new PureConfig
            {
                Host = "127.0.0.1:" + server.Port,
                Username = "issuer-1",
                ClientId = "client-1",
                KeyId = "key-1",
                IgnoreServerCertificateErrors = true,
                ProviderType = ProviderType.V2,
                PrivateKey = keys.PrivateKey
            });
            var entries = await adaptor.Gather("configAndPerformance", JObject.FromObject(new PurePerformanceOptions { PerformanceDuration = "1h" }), null, CancellationToken.None);
            var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = Path.Combine(dir, "out") }), CancellationToken.None);
            await consumer.Add(entries, CancellationToken.None);
            await consumer.CommitAsync(null, CancellationToken.None);

            var folder = CollectionFolder(Path.Combine(dir, "out"));
            Assert.Equal(new[] { "vol1", "vol2", "vol3" }, JArray.Parse(File.ReadAllText(Path.Combine(folder, "volumes.json"))).Select(v => (string)v["name"]));
            Assert.Equal(2, JArray.Parse(File.ReadAllText(Path.Combine(folder, "arrays_performance.json"))).Count);
            Assert.True(File.Exists(Path.Combine(folder, "volumes_performance.json")));

            // The performance window is the last hour, in milliseconds.
            var requests = File.ReadAllLines(Path.Combine(dir, "requests", "requests.txt"));
            var query = System.Web.HttpUtility.ParseQueryString(new Uri("https://x" + requests.Single(r => r.Contains("GET /api/2.4/arrays/performance?")).Split(' ')[2]).Query);
            Assert.Equal(3_600_000, long.Parse(query["end_time"]) - long.Parse(query["start_time"]));

            // The token sent for the bearer token is signed with the private key and names the ids.
            var form = System.Web.HttpUtility.ParseQueryString(File.ReadAllText(Path.Combine(dir, "requests", requests.Single(r => r.EndsWith("POST /oauth2/1.0/token")).Substring(0, 4) + ".body")));
            var parts = form["subject_token"].Split('.');
            static byte[] FromBase64Url(string s) => Convert.FromBase64String(s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
            using var rsa = RSA.Create();
            rsa.ImportFromPem(keys.PublicKey);
            Assert.True(rsa.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), FromBase64Url(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            Assert.Equal("key-1", (string)JObject.Parse(Encoding.UTF8.GetString(FromBase64Url(parts[0])))["kid"]);
            var claims = JObject.Parse(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
            Assert.Equal(("issuer-1", "client-1"), ((string)claims["iss"], (string)claims["aud"]));
            Directory.Delete(dir, true);
        }
    }
}
