using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.ThreePar.Config;
using GartaTro.AssetType.ThreePar.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.ThreePar.Tests
{
    /// <summary>
    /// The session finds the THREEPAR asset type by its assembly and reaches the array CLI stand-in
    /// (the SSH device user, answering each command from Fixtures/array) and gathers into the
    /// SaveToFilesystem consumer.
    /// </summary>
    public class ThreeParAdaptorTests
    {
        private static readonly IProgress<IProgressDetails> NoProgress = new Progress<IProgressDetails>();

        [Fact]
        public async Task Config_GatherWritesEachShowCommandsOutput()
        {
            using (UseDevice(Fixtures()))
            {
                var (adaptor, session) = await Connect();
                Assert.Equal("3.3.1.648", (string)adaptor.Information["Version"]);

                var files = await Gather(session, consumer => adaptor.GatherAsync(consumer, NoProgress, CancellationToken.None));

                Assert.Contains("12345,array1,HPE 3PAR 8200", files("showsys.txt"));
                // The blank line of showversion is dropped.
                Assert.Equal("Release version 3.3.1 (MU5)\nComponent Name,Version\nCLI Server,3.3.1 (MU5)", files("showversion.txt"));
                Assert.Contains("FC_r6", files("ShowCPGSpace.txt"));
                Assert.Contains("1234567-0", files("shownodesvc.txt"));
                // showport is optional: the array rejecting it leaves an empty file and the gather goes on.
                Assert.Equal(string.Empty, files("showport.txt"));
                Assert.Null(files("srstatcpu.txt"));
            }
        }

        [Fact]
        public async Task Performance_GathersConfigThenHistoryOfTheGivenDays()
        {
            using (UseDevice(Fixtures()))
            {
                var (adaptor, session) = await Connect();

                var files = await Gather(session, consumer => adaptor.GatherAsync(new ThreeParPerformanceOptions { PerformanceDurationDays = 7 }, consumer, NoProgress, CancellationToken.None));

                Assert.Contains("array1", files("showsys.txt"));
                Assert.Contains("1704067200,150,75", files("srstatvlun.txt"));
                Assert.Contains("fpg1,12", files("srstatfsfpg.txt"));
                Assert.Contains("0,12.5,3.0", files("srstatcpu.txt"));
                Assert.Contains("vol1,150", files("srstatvlun_gname.txt"));
            }
        }

        [Fact]
        public async Task Config_RequiredCommandRejected_StopsTheGather()
        {
            var fixtures = Directory.CreateTempSubdirectory("threepar-fixtures").FullName;
            foreach (var file in Directory.GetFiles(Fixtures()).Where(f => Path.GetFileName(f) != "showcage_-csvtable"))
                File.Copy(file, Path.Combine(fixtures, Path.GetFileName(file)));
            using (UseDevice(fixtures))
            {
                var (adaptor, session) = await Connect();
                var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = Path.GetTempPath() }), CancellationToken.None);

                await Assert.ThrowsAsync<InvalidOperationException>(() => adaptor.GatherAsync(consumer, NoProgress, CancellationToken.None));
            }
            Directory.Delete(fixtures, true);
        }

        [Fact]
        public async Task WrongPassword_GivesTypedAuthenticationError()
        {
            using (UseDevice(Fixtures()))
            {
                var error = await Record.ExceptionAsync(() => Connect("not-the-password"));

                while (error is AggregateException || error is TargetInvocationException)
                    error = error.InnerException;
                Assert.IsType<ThreeParAuthenticationException>(error);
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
            return (await session.MakeAssetConnection("THREEPAR", config, new Progress<double>(), CancellationToken.None), session);
        }

        /// <summary>
        /// Gathers into the SaveToFilesystem consumer, commits and returns a reader of the written
        /// files by name (null for a file that was not written).
        /// </summary>
        private static async Task<Func<string, string>> Gather(CollectorSession session, Func<IManifestConsumer, Task> gather)
        {
            var output = Directory.CreateTempSubdirectory("threepar-output").FullName;
            var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);
            await gather(consumer);
            await consumer.CommitAsync(NoProgress, CancellationToken.None, default);

            var files = Directory.GetFiles(output, "*", SearchOption.AllDirectories).ToDictionary(Path.GetFileName, File.ReadAllText);
            Directory.Delete(output, true);
            return name => files.TryGetValue(name, out var text) ? text.TrimEnd('\n') : null;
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
