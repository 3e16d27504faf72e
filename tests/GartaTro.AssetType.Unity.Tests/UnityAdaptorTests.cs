using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Unity.Config;
using GartaTro.AssetType.Unity.Exceptions;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using RestStandIn;
using Xunit;

namespace GartaTro.AssetType.Unity.Tests
{
    /// <summary>
    /// Each job runs the way the desktop program drives it: the session finds the Unity asset type
    /// by its assembly and connects, the archive range is queried and a range is chosen on the
    /// adaptor, then the configAndPerformance gather goes into the SaveToFilesystem consumer. The
    /// array is the REST stand-in (Fixtures/unity: software 5.1.0, three metrics archives, https on
    /// 127.0.0.1, Basic credentials admin/secret).
    /// </summary>
    public class UnityAdaptorTests
    {
        private static string Fixtures(string name) => Path.Combine(AppContext.BaseDirectory, "Fixtures", name);

        private static Task<StandIn> Serve(params string[] more) => ServeFrom(Fixtures("unity"), more);

        private static Task<StandIn> ServeFrom(string fixtures, params string[] more) =>
            StandIn.StartAsync(new[] { "--fixtures", fixtures, "--https", "--user", "admin", "--password", "secret" }.Concat(more).ToArray());

        private static JObject Config(StandIn server, string password = "secret") => JObject.FromObject(new
        {
            Host = "127.0.0.1:" + server.Port,
            User = "admin",
            Password = password,
            IgnoreServerCertificateErrors = true,
            MaxPageSize = 2
        });

        [Fact]
        public async Task ConfigAndPerformance_PagesConfigurationAndCopiesTheArchivesInTheChosenRange()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-" + Guid.NewGuid().ToString("N"))).FullName;
            await using var server = await Serve("--record", Path.Combine(dir, "requests"));
            var session = new CollectorSession(new MetaConfiguration());

            var adaptor = (UnityAdaptor)await session.MakeAssetConnection("Unity", Config(server), null, CancellationToken.None);
            var range = await adaptor.QueryAsync<UnityArchivesInformation>(null, CancellationToken.None);
            Assert.Equal(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), range.ArchivesStartTime);
            Assert.Equal(TimeSpan.FromHours(49), range.ArchivesDuration);
            adaptor.SelectedStartTime = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            adaptor.SelectedEndTime = new DateTime(2024, 1, 3, 12, 0, 0, DateTimeKind.Utc);

            var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = Path.Combine(dir, "out") }), CancellationToken.None);
            await consumer.Add(await adaptor.Gather("configAndPerformance", null, null, CancellationToken.None), CancellationToken.None);
            await consumer.CommitAsync(null, CancellationToken.None);

            var folder = Path.Combine(Directory.GetDirectories(Path.Combine(dir, "out")).Single(), "Collection");
            Assert.Equal(new[] { "SN-UNITY-1perf_a1.gz", "SN-UNITY-1perf_a2.gz", "UnityCollection_SN-UNITY-1.json" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            // Each download is a zip holding the archive's gz, which is what is kept.
            using (var zip = ZipFile.OpenRead(Path.Combine(Fixtures("unity"), "GET/download/archive?ids=a1")))
            using (var inner = new MemoryStream())
            {
                zip.GetEntry("perf_a1.gz").Open().CopyTo(inner);
                Assert.Equal(inner.ToArray(), File.ReadAllBytes(Path.Combine(folder, "SN-UNITY-1perf_a1.gz")));
            }

            var collection = JObject.Parse(File.ReadAllText(Path.Combine(folder, "UnityCollection_SN-UNITY-1.json")));
            var unity = collection["UnityCollection"];
            Assert.Equal(new[] { "hl_1", "hl_2", "hl_3" }, unity["hostLUN"].Select(e => (string)e["content"]["id"]));
            Assert.Empty(unity["virtualVolume"]);
            Assert.Equal("SP A", (string)unity["storageProcessor"].Single()["content"]["name"]);
            Assert.Equal("5.1.0", (string)collection["UnityArrayInfo"]["softwareVersion"]);
            Assert.Equal(new[] { "Collection/SN-UNITY-1perf_a1.gz", "Collection/SN-UNITY-1perf_a2.gz" }, unity["Archives"].Select(a => (string)a["Name"]));

            var requests = File.ReadAllLines(Path.Combine(dir, "requests", "requests.txt")).Select(r => r.Substring(5)).ToArray();
            Assert.Equal("GET /api/types/loginSessionInfo", requests[0]);
            Assert.DoesNotContain(requests, r => r.Contains("ids=a3"));
            // Every request after the login carries the EMC-CSRF-TOKEN the login answer gave.
            Assert.All(Enumerable.Range(2, requests.Length - 1), n => Assert.Contains("EMC-CSRF-TOKEN: csrf-unity-1",
                File.ReadAllLines(Path.Combine(dir, "requests", n.ToString("D4") + ".headers"))));
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task Connect_WithWrongPassword_ThrowsConnectorError()
        {
            await using var server = await Serve();

            var error = await Assert.ThrowsAsync<UnityConnectorException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("Unity", Config(server, "wrong"), null, CancellationToken.None));

            Assert.Contains("status code 401", error.InnerException.Message);
        }

        [Fact]
        public async Task Performance_OnAVersionThatCopiesNoArchives_StillWritesTheCollection()
        {
            var dir = Path.Combine(Path.GetTempPath(), "unity-" + Guid.NewGuid().ToString("N"));
            var fixtures = StandIn.CopyFixtures(Fixtures("unity"), Path.Combine(dir, "fixtures"));
            var info = Path.Combine(fixtures, "GET/api/types/basicSystemInfo/instances.json");
            File.WriteAllText(info, File.ReadAllText(info).Replace("5.1.0", "4.1.0"));
            await using var server = await ServeFrom(fixtures);

            var adaptor = await new CollectorSession(new MetaConfiguration()).MakeAssetConnection("Unity", Config(server), null, CancellationToken.None);
            var entry = Assert.Single(await adaptor.Gather("configAndPerformance", null, null, CancellationToken.None));

            var collection = JObject.Parse(await entry.GetContentAsStringAsync(CancellationToken.None));
            Assert.Empty(collection["UnityCollection"]["Archives"]);
            Assert.Equal("4.1.0", (string)collection["UnityArrayInfo"]["softwareVersion"]);
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task ConfigAndPerformance_OnVersion4_3_KeepsTheZipDownloadsInTheChosenRange()
        {
            var fixtures = StandIn.CopyFixtures(Fixtures("unity"), Path.Combine(Path.GetTempPath(), "unity-" + Guid.NewGuid().ToString("N")));
            var info = Path.Combine(fixtures, "GET/api/types/basicSystemInfo/instances.json");
            File.WriteAllText(info, File.ReadAllText(info).Replace("5.1.0", "4.3.0"));
            await using var server = await ServeFrom(fixtures);

            var adaptor = (UnityAdaptor)await new CollectorSession(new MetaConfiguration()).MakeAssetConnection("Unity", Config(server), null, CancellationToken.None);
            await adaptor.QueryAsync<UnityArchivesInformation>(null, CancellationToken.None);
            adaptor.SelectedStartTime = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            adaptor.SelectedEndTime = new DateTime(2024, 1, 3, 12, 0, 0, DateTimeKind.Utc);
            var entries = await adaptor.Gather("configAndPerformance", null, null, CancellationToken.None);

            // Below 4.5 each download is kept as it is, as a zip.
            Assert.Equal(new[] { "Collection/SN-UNITY-1perf_a1.gz.zip", "Collection/SN-UNITY-1perf_a2.gz.zip", "Collection/UnityCollection_SN-UNITY-1.json" },
                entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));
            Directory.Delete(fixtures, true);
        }

        [Fact]
        public async Task Connect_WithoutCsrfToken_ThrowsConnectorError()
        {
            await using var server = await ServeFrom(Fixtures("unity-nocsrf"));

            var error = await Assert.ThrowsAsync<UnityConnectorException>(() =>
                new CollectorSession(new MetaConfiguration()).MakeAssetConnection("Unity", Config(server), null, CancellationToken.None));

            Assert.Equal("No EMC-CSRF-TOKEN in the headers.", error.InnerException.Message);
        }
    }
}
