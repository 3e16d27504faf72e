using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Rubrik.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.Rubrik.Tests
{
    /// <summary>
    /// The session finds the RUBRIK asset type by its assembly, connects to the cluster stand-in
    /// (https on 127.0.0.1, Basic login for a session token, then Bearer) and gathers into the
    /// SaveToFilesystem consumer.
    /// </summary>
    public class RubrikAdaptorTests
    {
        private const string User = "admin";
        private const string Password = "Rubrik-Test-1";

        /// <summary>Keeps the warnings the adaptor writes to the session log.</summary>
        private sealed class WarningLog : VoidLogger, ITrace
        {
            public ConcurrentQueue<string> Warnings { get; } = new ConcurrentQueue<string>();
            public new void Warn(string msg, string[] parameters = null) => Warnings.Enqueue(msg);
            public new void Warn(string msg, Exception ex, string[] parameters = null) => Warnings.Enqueue(msg + ex?.Message);
        }

        private static string Fixtures()
        {
            var dir = Directory.CreateTempSubdirectory("rubrik-fixtures").FullName;
            void Write(string path, string text)
            {
                var file = Path.Combine(dir, path);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, text);
            }
            Write("POST/api/v1/session.json", "{\"id\":\"s1\",\"token\":\"token-1\"}");
            Write("DELETE/api/v1/session/me.status", "204");
            Write("GET/api/v1/cluster/me.json", "{\"id\":\"c1\",\"name\":\"rubrik-lab\"}");
            // Two pages: the collector must follow hasMore to the second one.
            Write("GET/api/v1/fileset?offset=0&limit=25.json", "{\"data\":[{\"id\":\"fs1\"}],\"hasMore\":true}");
            Write("GET/api/v1/fileset?offset=25&limit=25.json", "{\"data\":[{\"id\":\"fs2\"}],\"hasMore\":false}");
            // Events are read 500 at a time (the adaptor's collector filter); only that page exists.
            Write("GET/api/v1/event/latest?offset=0&limit=500.json", "{\"data\":[{\"id\":\"ev1\"}],\"hasMore\":false}");
            Write("GET/api/v2/sla_domain?offset=0&limit=25.json", "{\"data\":[{\"id\":\"gold\"}],\"hasMore\":false}");
            // No /host fixture: the stand-in answers 404.
            return dir;
        }

        private static JObject Config(int port, string password) =>
            JObject.FromObject(new { ClusterIp = "127.0.0.1:" + port, Username = User, Password = password });

        [Fact]
        public async Task Gather_WritesEveryEndpoint_FollowsPages_FailedEndpointIsAWarning()
        {
            var output = Directory.CreateTempSubdirectory("rubrik-output").FullName;
            await using var server = await RestStandIn.StandIn.StartAsync("--fixtures", Fixtures(), "--https", "--user", User, "--password", Password);
            var log = new WarningLog();
            var session = new CollectorSession(new MetaConfiguration(), log);

            var adaptor = await session.MakeAssetConnection("RUBRIK", Config(server.Port, Password), new Progress<double>(), CancellationToken.None);
            var files = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);
            await adaptor.GatherAsync(files, new Progress<IProgressDetails>(), CancellationToken.None);
            await files.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);

            JToken Read(string name) => JToken.Parse(File.ReadAllText(Directory.GetFiles(output, name + ".json", SearchOption.AllDirectories).Single()));
            Assert.Equal("rubrik-lab", (string)Read("ClusterInformation")["name"]);
            Assert.Equal(new[] { "fs1", "fs2" }, Read("FileSets").Select(f => (string)f["id"]));
            Assert.Equal("ev1", (string)Assert.Single(Read("Events"))["id"]);
            Assert.Equal("gold", (string)Assert.Single(Read("SlaDomains"))["id"]);
            Assert.Empty(Read("HostSummaryData"));
            Assert.Contains(log.Warnings, w => w.Contains("Error gathering the Hosts - /host."));
            // One file per endpoint of the 19 collectors, empty where nothing was served.
            Assert.Equal(71, Directory.GetFiles(Path.GetDirectoryName(Directory.GetFiles(output, "Events.json", SearchOption.AllDirectories).Single())).Length);

            Directory.Delete(output, true);
        }

        /// <summary>Cancels the gather as soon as it reports its collection step.</summary>
        private sealed class CancelAtStep : IProgress<IProgressDetails>
        {
            public CancellationTokenSource Source { get; } = new CancellationTokenSource();
            public void Report(IProgressDetails value) { if (value.Message == "Collect Resources") Source.Cancel(); }
        }

        [Fact]
        public async Task Gather_CancelledDuringCollection_StillLogsOut()
        {
            var record = Directory.CreateTempSubdirectory("rubrik-record").FullName;
            await using var server = await RestStandIn.StandIn.StartAsync("--fixtures", Fixtures(), "--https", "--user", User, "--password", Password, "--record", record);
            var session = new CollectorSession(new MetaConfiguration());
            var cancel = new CancelAtStep();

            var adaptor = await session.MakeAssetConnection("RUBRIK", Config(server.Port, Password), new Progress<double>(), CancellationToken.None);
            var files = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = record }), CancellationToken.None);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => adaptor.GatherAsync(files, cancel, cancel.Source.Token));

            Assert.Contains(File.ReadAllLines(Path.Combine(record, "requests.txt")), l => l.EndsWith(" DELETE /api/v1/session/me"));
        }

        [Fact]
        public async Task Connect_WithWrongPassword_ThrowsRubrikConnectionException()
        {
            await using var server = await RestStandIn.StandIn.StartAsync("--fixtures", Fixtures(), "--https", "--user", User, "--password", Password);
            var session = new CollectorSession(new MetaConfiguration());

            await Assert.ThrowsAsync<RubrikConnectionException>(() =>
                session.MakeAssetConnection("RUBRIK", Config(server.Port, "wrong"), new Progress<double>(), CancellationToken.None));
        }
    }
}
