using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Cohesity.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.Cohesity.Tests
{
    /// <summary>
    /// The session finds the COHESITY asset type by its assembly, logs in to the cluster stand-in
    /// (https on 127.0.0.1, POST accessTokens for a token, then Bearer) and gathers into the
    /// SaveToFilesystem consumer.
    /// </summary>
    public class CohesityAdaptorTests
    {
        private const string Api = "irisservices/api/v1/public/";

        /// <summary>Keeps the warnings the adaptor writes to the session log.</summary>
        private sealed class WarningLog : VoidLogger, ITrace
        {
            public ConcurrentQueue<string> Warnings { get; } = new ConcurrentQueue<string>();
            public new void Warn(string msg, string[] parameters = null) => Warnings.Enqueue(msg);
            public new void Warn(string msg, Exception ex, string[] parameters = null) => Warnings.Enqueue(msg + ex?.Message);
        }

        private static string Fixtures(params (string Path, string Text)[] files)
        {
            var dir = Directory.CreateTempSubdirectory("cohesity-fixtures").FullName;
            foreach (var (path, text) in files)
            {
                var file = Path.Combine(dir, path);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, text);
            }
            return dir;
        }

        private static JObject Config(int port) =>
            JObject.FromObject(new { ClusterIp = "127.0.0.1:" + port, Domain = "LOCAL", Username = "admin", Password = "Cohesity-Test-1" });

        [Fact]
        public async Task Gather_WritesOneFilePerResource_FailedResourceIsAWarning()
        {
            // Alerts fail with 500; resources without a fixture get 404.
            var fixtures = Fixtures(
                ("GET/" + Api + "alerts.status", "500"),
                ("POST/" + Api + "accessTokens.json", "{\"accessToken\":\"token-1\",\"tokenType\":\"Bearer\"}"),
                ("GET/" + Api + "cluster.json", "{\"id\":1,\"name\":\"cohesity-lab\"}"),
                ("GET/" + Api + "protectionSources.json", "[{\"protectionSource\":{\"id\":7,\"name\":\"vcenter\"}}]"),
                ("GET/" + Api + "protectionObjects/summary?protectionSourceId=7.json", "{\"protectedCount\":3}"));
            var output = Directory.CreateTempSubdirectory("cohesity-output").FullName;
            await using var server = await RestStandIn.StandIn.StartAsync("--fixtures", fixtures, "--https");
            var log = new WarningLog();
            var session = new CollectorSession(new MetaConfiguration(), log);

            var adaptor = await session.MakeAssetConnection("COHESITY", Config(server.Port), new Progress<double>(), CancellationToken.None);
            var files = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);
            await adaptor.GatherAsync(files, new Progress<IProgressDetails>(), CancellationToken.None);
            await files.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);

            var collection = Path.GetDirectoryName(Directory.GetFiles(output, "host.json", SearchOption.AllDirectories).Single());
            JToken Read(string name) => JToken.Parse(File.ReadAllText(Path.Combine(collection, name + ".json")));
            Assert.Equal("127.0.0.1:" + server.Port, (string)Read("host"));
            Assert.Equal("cohesity-lab", (string)Read("Clusters_Cluster")["name"]);
            Assert.Equal("vcenter", (string)Assert.Single(Read("Protection_Sources"))["protectionSource"]["name"]);
            // One summary per protection source, asked for by its id.
            Assert.Equal(3, (int)Assert.Single(Read("Protection_ObjectsSummary"))["protectedCount"]);
            Assert.False(File.Exists(Path.Combine(collection, "Clusters_Alerts.json")));
            Assert.Contains(log.Warnings, w => w.Contains("An error occurred collecting data from the Cohesity appliance."));

            Directory.Delete(output, true);
        }

        [Fact]
        public async Task Gather_AsksForTheLastWeekOfStatisticsInMicroseconds()
        {
            var record = Directory.CreateTempSubdirectory("cohesity-record").FullName;
            var fixtures = Fixtures(("POST/" + Api + "accessTokens.json", "{\"accessToken\":\"token-1\",\"tokenType\":\"Bearer\"}"));
            await using var server = await RestStandIn.StandIn.StartAsync("--fixtures", fixtures, "--https", "--record", record);
            var session = new CollectorSession(new MetaConfiguration());

            var adaptor = await session.MakeAssetConnection("COHESITY", Config(server.Port), new Progress<double>(), CancellationToken.None);
            var files = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = record }), CancellationToken.None);
            await adaptor.GatherAsync(files, new Progress<IProgressDetails>(), CancellationToken.None);

            var query = File.ReadAllLines(Path.Combine(record, "requests.txt")).Single(l => l.Contains("/stats/restores?"));
            var start = long.Parse(System.Web.HttpUtility.ParseQueryString(query.Substring(query.IndexOf('?')))["startTimeUsecs"]);
            var weekAgo = DateTimeOffset.UtcNow.AddDays(-7).ToUnixTimeMilliseconds() * 1000;
            Assert.InRange(start, weekAgo - 86400000000L, weekAgo + 86400000000L);
        }

        [Fact]
        public async Task Connect_WhenTheClusterRejectsTheLogin_ThrowsCohesityConnectionException()
        {
            await using var server = await RestStandIn.StandIn.StartAsync("--fixtures", Fixtures(("POST/" + Api + "accessTokens.status", "401")), "--https");
            var session = new CollectorSession(new MetaConfiguration());

            await Assert.ThrowsAsync<CohesityConnectionException>(() =>
                session.MakeAssetConnection("COHESITY", Config(server.Port), new Progress<double>(), CancellationToken.None));
        }
    }
}
