using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.NetApp.Config;
using GartaTro.AssetType.NetApp.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.NetApp.Tests
{
    /// <summary>
    /// The session finds the NETAPP asset type by its assembly. The array's CLI is the SSH device
    /// stand-in (each command answered from Fixtures/cmode or Fixtures/7mode); its XML API (ZAPI)
    /// is RestStandIn on the same host, https on port 443 for clustered ONTAP and http on port 80
    /// for 7-Mode, the ports the adaptor uses. RestStandIn answers by path only, so one answer
    /// (Fixtures/zapi) serves the inventory and the processor and volume counter requests alike.
    /// The gathers go into the SaveToFilesystem consumer.
    /// </summary>
    public class NetAppAdaptorTests
    {
        private const string Zapi = "POST/servlets/netapp.servlets.admin.XMLrequest_filer.xml";
        private static readonly IProgress<IProgressDetails> NoProgress = new Progress<IProgressDetails>();

        [Fact]
        public async Task ClusterMode_IsDetectedAndConfigGatherWritesTheCliOutputs()
        {
            await using var api = await StartApi("cluster-sample1.xml", 443, "--https", "--user", Setting("GARTATRO_SSHDEV_USER"), "--password", Setting("GARTATRO_SSHDEV_PASSWORD"));
            using (UseDevice("cmode"))
            {
                var (adaptor, session) = await Connect();
                Assert.Equal("Cluster Mode", (string)adaptor.Information["NetAppMode"]);
                Assert.Equal("9.8P1", (string)adaptor.Information["NetAppVersion"]);

                var files = await Gather(session, consumer => adaptor.GatherAsync(consumer, NoProgress, CancellationToken.None));

                Assert.Equal("cluster1", files("hostname.txt"));
                Assert.Equal("9.8P1\r\nCluster Mode\r\n", files("version.txt"));
                // One volume status per node of "system node show -fields node".
                Assert.Contains("vol0 online", files("VolStatus_cluster1-01.txt"));
                Assert.Contains("vol0 online", files("VolStatus_cluster1-02.txt"));
                Assert.Contains("/vol/vol1/ 100GB 40GB 60GB", files("Df.txt"));
                Assert.Contains("svm1 vol1 aggr1 online", files("VolumeShow.txt"));
                Assert.Contains("aggr1 60GB cluster1-01", files("StorageAggregateShow.txt"));
                Assert.Contains("/vol/vol1/lun1", files("LunShow.txt"));
                // Duration 0: no performance files.
                Assert.Null(files("perfConfig.json"));
            }
        }

        [Fact]
        public async Task SevenMode_IsDetectedAndConfigGatherCoversThePartnerNode()
        {
            var record = Directory.CreateTempSubdirectory("netapp-requests").FullName;
            await using var api = await StartApi("7mode.xml", 80, "--record", record);
            using (UseDevice("7mode"))
            {
                var (adaptor, session) = await Connect();
                var info = adaptor.Information;
                Assert.True((bool)info["Is7Mode"]);
                Assert.Equal("8.2.1 7-Mode", (string)info["NetAppVersion"]);
                Assert.True((bool)info["Is7ModeInHa"]);
                Assert.Equal("127.0.0.1", (string)info["PartnerHost"]);
                Assert.Equal("filer2", (string)info["PartnerHostName"]);

                var files = await Gather(session, consumer => adaptor.GatherAsync(consumer, NoProgress, CancellationToken.None));

                Assert.Equal("8.2.1 7-Mode\r\n7-Mode\r\n", files("version.txt"));
                Assert.StartsWith("### GARTATRO SECTION: Hostname: filer1\n### GARTATRO SECTION: Df\nFilesystem kbytes", files("Df7_filer1.txt"));
                Assert.StartsWith("### GARTATRO SECTION: Hostname: filer2\n### GARTATRO SECTION: Df\nFilesystem kbytes", files("Df7_filer2.txt"));
                Assert.Contains("### GARTATRO SECTION: DiskShow\nDISK OWNER", files("VolStatusDiskShow7_filer1.txt"));
                Assert.Contains("System ID: 0151234567", files("SysconfigA77_filer1.txt"));
            }
            // 7-Mode inventory goes over http with the older API version.
            var inventory = File.ReadAllText(Path.Combine(record, "0001.body"));
            Assert.Contains("version=\"1.15\"", inventory);
            Assert.Contains("<volume-list-info>", inventory);
            Directory.Delete(record, true);
        }

        [Fact]
        public async Task Performance_ShortDurationWritesRatesBetweenSamplesAndTheInventory()
        {
            var record = Directory.CreateTempSubdirectory("netapp-requests").FullName;
            await using var api = await StartApi("cluster-sample1.xml", 443, "--https", "--record", record);
            using (UseDevice("cmode"))
            {
                var (adaptor, session) = await Connect();
                var options = new NetAppGatherOptions { DurationInSeconds = 1, FrequencyInSeconds = 1 };

                var files = await Gather(session, consumer => Task.WhenAll(
                    adaptor.GatherAsync(options, consumer, NoProgress, CancellationToken.None),
                    NextSampleAfterBaseline(api.Fixtures, record)));

                // The frequency is raised to the 20 s minimum.
                var perfConfig = JObject.Parse(files("perfConfig.json"));
                Assert.Equal("00:00:20", (string)perfConfig["SampleInterval"]);
                var objects = perfConfig["Objects"].Select(o => $"{o["t"]}:{o["i"]}:{o["n"]}:{o["p"]}:{o["r"]}").ToArray();
                Assert.Equal(new[] { "node:node1:cluster1-01::False", "aggregate:a-1:aggr1:node1:False", "volume:u-1:vol1:a-1:False",
                                     "aggregate:a-0:aggr0:node1:False", "volume:u-0:vol0:a-0:True" }, objects);

                // One sample after the baseline: the deltas over 60 s of array time.
                var sample = Assert.Single(JObject.Parse(files("perf1.json"))["T"]);
                Assert.Equal(15m, (decimal)sample["c"]);
                var reads = Assert.Single(sample["r"])["a"]["R"];
                Assert.Equal("u-1", (string)sample["r"][0]["i"]);
                Assert.Equal(10, (int)reads["i"]);
                Assert.Equal(100, (int)reads["k"]);
                Assert.Equal(5, (int)reads["l"]);
            }
            Directory.Delete(record, true);
        }

        [Fact]
        public async Task SevenMode_BannerBeforeEachReplyIsLeftOutOfThePartnerName()
        {
            using (UseDevice("7mode-banner"))
            {
                var (adaptor, _) = await Connect();
                Assert.Equal("filer2", (string)adaptor.Information["PartnerHostName"]);
            }
        }

        [Fact]
        public async Task Performance_VolumeListingFailing_StillGathersTheConfiguration()
        {
            await using var api = await StartApi("failed.xml", 443, "--https");
            using (UseDevice("cmode"))
            {
                var (adaptor, session) = await Connect();
                var options = new NetAppGatherOptions { DurationInSeconds = 1, FrequencyInSeconds = 1 };

                var files = await Gather(session, consumer => adaptor.GatherAsync(options, consumer, NoProgress, CancellationToken.None));

                Assert.Equal("cluster1", files("hostname.txt"));
                Assert.Null(files("perfConfig.json"));
            }
        }

        [Fact]
        public async Task SevenMode_PerformanceWithAVolumeOutsideAnyAggregate()
        {
            await using var api = await StartApi("7mode.xml", 80);
            var answer = Path.Combine(api.Fixtures, Zapi);
            File.WriteAllText(answer, File.ReadAllText(answer).Replace("<containing-aggregate>aggr0</containing-aggregate>", ""));
            using (UseDevice("7mode"))
            {
                var (adaptor, session) = await Connect();
                var options = new NetAppGatherOptions { DurationInSeconds = 1, FrequencyInSeconds = 1 };

                var files = await Gather(session, consumer => adaptor.GatherAsync(options, consumer, NoProgress, CancellationToken.None));

                var objects = JObject.Parse(files("perfConfig.json"))["Objects"].Select(o => $"{o["t"]}:{o["i"]}:{o["p"]}").ToArray();
                Assert.Equal(new[] { "node:filer1:", "volume:v7-0:", "node:filer2:", "volume:v7-0:" }, objects);
            }
        }

        [Fact]
        public async Task WrongPassword_GivesTypedAuthenticationError()
        {
            using (UseDevice("cmode"))
            {
                var error = await Record.ExceptionAsync(() => Connect("not-the-password"));

                while (error is AggregateException || error is TargetInvocationException)
                    error = error.InnerException;
                Assert.IsType<NetAppAuthenticationException>(error);
            }
        }

        /// <summary>
        /// Once the baseline's inventory, processor and volume requests have come in (and been
        /// answered), the array's counters move on: the API answers with the second sample.
        /// </summary>
        private static async Task NextSampleAfterBaseline(string fixtures, string record)
        {
            var requests = Path.Combine(record, "requests.txt");
            for (var wait = 0; wait < 600 && (!File.Exists(requests) || File.ReadAllLines(requests).Length < 3); wait++)
                await Task.Delay(100);
            await Task.Delay(TimeSpan.FromSeconds(3));
            var next = Path.Combine(fixtures, "next.xml");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Fixtures", "zapi", "cluster-sample2.xml"), next);
            File.Move(next, Path.Combine(fixtures, Zapi), true);
        }

        private sealed class Api : IAsyncDisposable
        {
            public RestStandIn.StandIn Server { get; init; }
            public string Fixtures { get; init; }

            public async ValueTask DisposeAsync()
            {
                await Server.DisposeAsync();
                Directory.Delete(Fixtures, true);
            }
        }

        private static async Task<Api> StartApi(string answer, int port, params string[] args)
        {
            var fixtures = Directory.CreateTempSubdirectory("netapp-zapi").FullName;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(fixtures, Zapi)));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Fixtures", "zapi", answer), Path.Combine(fixtures, Zapi));
            var server = await RestStandIn.StandIn.StartAsync(new[] { "--fixtures", fixtures, "--port", port.ToString() }.Concat(args).ToArray());
            return new Api { Server = server, Fixtures = fixtures };
        }

        private static async Task<(IAssetAdaptor, CollectorSession)> Connect(string password = null)
        {
            var session = new CollectorSession(new MetaConfiguration());
            var config = new JObject
            {
                ["Host"] = Setting("GARTATRO_SSH_HOST"),
                ["Port"] = int.Parse(Setting("GARTATRO_SSH_PORT")),
                ["User"] = Setting("GARTATRO_SSHDEV_USER"),
                ["Password"] = password ?? Setting("GARTATRO_SSHDEV_PASSWORD")
            };
            return (await session.MakeAssetConnection("NETAPP", config, new Progress<double>(), CancellationToken.None), session);
        }

        /// <summary>
        /// Gathers into the SaveToFilesystem consumer, commits and returns a reader of the written
        /// files by name (null for a file that was not written).
        /// </summary>
        private static async Task<Func<string, string>> Gather(CollectorSession session, Func<IManifestConsumer, Task> gather)
        {
            var output = Directory.CreateTempSubdirectory("netapp-output").FullName;
            var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);
            await gather(consumer);
            await consumer.CommitAsync(NoProgress, CancellationToken.None, default);

            var files = Directory.GetFiles(output, "*", SearchOption.AllDirectories).ToDictionary(Path.GetFileName, File.ReadAllText);
            Directory.Delete(output, true);
            return name => files.TryGetValue(name, out var text) ? text : null;
        }

        /// <summary>
        /// Points the SSH device stand-in at a fixture folder, holding the machine-wide lock that
        /// the device's setting needs (other test projects use it too) until disposed.
        /// </summary>
        private static IDisposable UseDevice(string fixtures)
        {
            var setting = Setting("GARTATRO_SSHDEV_FIXTURES_FILE");
            while (true)
            {
                try
                {
                    var deviceLock = new FileStream(setting + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    File.WriteAllText(setting, Path.Combine(AppContext.BaseDirectory, "Fixtures", fixtures));
                    return deviceLock;
                }
                catch (IOException)
                {
                    Thread.Sleep(200);
                }
            }
        }

        private static string Setting(string name) =>
            Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException(name + " is not set: source .ci/env.sh");
    }
}
