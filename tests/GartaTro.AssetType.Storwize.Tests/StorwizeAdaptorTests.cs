using System;
using System.IO;
using System.IO.Enumeration;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Storwize.Config;
using GartaTro.AssetType.Storwize.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.Storwize.Tests
{
    /// <summary>
    /// The session finds the IBM_STORWIZE asset type by its assembly and reaches the array CLI
    /// stand-in (the SSH device user, answering each command from Fixtures/array and serving SCP
    /// downloads from Fixtures/array/files) and gathers into the SaveToFilesystem consumer.
    /// </summary>
    public class StorwizeAdaptorTests
    {
        private static readonly IProgress<IProgressDetails> NoProgress = new Progress<IProgressDetails>();

        [Fact]
        public async Task Config_GatherWritesEachListCommandsOutput()
        {
            using (UseDevice(Fixtures()))
            {
                var (adaptor, session) = await Connect();
                Assert.Equal(new[] { "1" }, adaptor.Information["NodeCanisters"].ToObject<string[]>());

                var files = await Gather(session, consumer => adaptor.GatherAsync(consumer, NoProgress, CancellationToken.None));

                // One hardware listing per node canister found at initialization.
                Assert.Contains("1,node1,online,0,SV1,78N1234", files("lsnodecanisterhw_1.txt"));
                Assert.Contains("name,storwize1", files("lssystem.txt"));
                Assert.Contains("0,pool0,online,10.0TB,6.5TB", files("lsmdiskgrp.txt"));
                Assert.Contains("0,io_grp0,1,1", files("lsiogrp.txt"));
                // lslicense is optional: the array rejecting it leaves it out and the gather goes on.
                Assert.Null(files("lslicense.txt"));
            }
        }

        [Fact]
        public async Task Performance_SamplesStatisticsAndDownloadsTheIostatsDumps()
        {
            using (UseDevice(Fixtures()))
            {
                var (adaptor, session) = await Connect();

                var files = await Gather(session, consumer => adaptor.GatherAsync(new StorwizePerformanceOptions { IntervalInSeconds = 1, DurationInSeconds = 1 }, consumer, NoProgress, CancellationToken.None));

                Assert.Contains("name,storwize1", files("lssystem.txt"));
                Assert.Contains("vdisk_r_io,120,310", files("lssystemstats_0_*.txt"));
                Assert.Contains("1,node1,cpu_pc,4", files("lsnodecanisterstats_0_*.txt"));
                var dumps = Path.Combine(Fixtures(), "files", "dumps", "iostats");
                Assert.Equal(File.ReadAllText(Path.Combine(dumps, "Nv_stats_78N1234-1_231218_105500")).TrimEnd('\n'), files("Nv_stats_78N1234-1_231218_105500"));
                Assert.Equal(File.ReadAllText(Path.Combine(dumps, "Nn_stats_78N1234-1_231218_105500")).TrimEnd('\n'), files("Nn_stats_78N1234-1_231218_105500"));
            }
        }

        [Fact]
        public async Task WrongPassword_GivesTypedAuthenticationError()
        {
            using (UseDevice(Fixtures()))
            {
                var error = await Record.ExceptionAsync(() => Connect("not-the-password"));

                while (error is AggregateException || error is TargetInvocationException)
                    error = error.InnerException;
                Assert.IsType<StorwizeAuthenticationException>(error);
            }
        }

        private static string Fixtures() => Path.Combine(AppContext.BaseDirectory, "Fixtures", "array");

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
            return (await session.MakeAssetConnection("IBM_STORWIZE", config, new Progress<double>(), CancellationToken.None), session);
        }

        /// <summary>
        /// Gathers into the SaveToFilesystem consumer, commits and returns a reader of the single
        /// written file matching a name pattern (null when none was written).
        /// </summary>
        private static async Task<Func<string, string>> Gather(CollectorSession session, Func<IManifestConsumer, Task> gather)
        {
            var output = Directory.CreateTempSubdirectory("storwize-output").FullName;
            var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);
            await gather(consumer);
            await consumer.CommitAsync(NoProgress, CancellationToken.None, default);

            var files = Directory.GetFiles(output, "*", SearchOption.AllDirectories).ToDictionary(f => f, File.ReadAllText);
            Directory.Delete(output, true);
            return pattern =>
            {
                var file = files.Keys.SingleOrDefault(f => FileSystemName.MatchesSimpleExpression(pattern, Path.GetFileName(f)));
                return file == null ? null : files[file].TrimEnd('\n');
            };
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
                    File.WriteAllText(setting, fixtures);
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
