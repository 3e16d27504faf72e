using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.WelleVex.Parser;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using GartaTro.WelleVex.AsupParser.Core.Exceptions;
using GartaTro.WelleVex.AsupParser.Tests;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.WelleVex.Tests
{
    /// <summary>
    /// The session finds the WELLEVEX asset type by its assembly; autosupport texts come from a
    /// folder or by SCP from the SSH device stand-in, and are gathered into the SaveToFilesystem
    /// consumer.
    /// </summary>
    public class WelleVexAdaptorTests
    {
        private static readonly IProgress<IProgressDetails> NoProgress = new Progress<IProgressDetails>();

        [Fact]
        public async Task Folder_GathersOneJsonEntryPerTxtFile()
        {
            var folder = Directory.CreateTempSubdirectory("wellevex-folder").FullName;
            File.WriteAllText(Path.Combine(folder, "autosupport.txt"), AsupText.Make());
            File.WriteAllText(Path.Combine(folder, "autosupport.1.txt"), AsupText.Make(version: "OS 8.1.0.0-1"));
            File.WriteAllText(Path.Combine(folder, "notes.log"), "not an autosupport");

            var files = await Gather(new JObject { ["DataSource"] = "Folder", ["FolderPath"] = folder });

            Assert.Equal(new[] { "autosupport.1.json", "autosupport.json" }, files.Keys.OrderBy(k => k));
            Assert.Equal("SN0000001", (string)files["autosupport.json"]["GeneralInfo"]["Properties"]["SYSTEM_SERIALNO"]);
            Assert.Equal("OS 8.1.0.0-1", (string)files["autosupport.1.json"]["GeneralInfo"]["Properties"]["VERSION"]);
            Assert.Equal("10%", (string)files["autosupport.json"]["ServerUsage"]["ActiveTier"]["Table"][0]["Use%"]);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FolderValidation_RejectsMismatchedSerialsAndFaultyFiles()
        {
            // The folder screen validates the chosen files this way before it connects.
            var folder = Directory.CreateTempSubdirectory("wellevex-validate").FullName;
            var first = Path.Combine(folder, "a.txt");
            var other = Path.Combine(folder, "b.txt");
            File.WriteAllText(first, AsupText.Make());
            File.WriteAllText(other, AsupText.Make(serial: "SN0000002"));
            var parser = new WelleVexParser();

            var mismatch = Assert.Throws<WelleVexValidationException>(() => parser.ValidateAsups(new[] { first, other }, NoProgress, null, CancellationToken.None));
            Assert.Equal("WelleVexSerialNumberMismatchAmongstASUPs", mismatch.Message);

            File.WriteAllText(other, AsupText.Make(extra: "\n[TRUNCATED]"));
            var truncated = Assert.Throws<WelleVexValidationException>(() => parser.ValidateAsups(new[] { first, other }, NoProgress, null, CancellationToken.None));
            Assert.IsType<TruncatedAsupException>(truncated.InnerException.InnerException);

            File.WriteAllText(other, AsupText.Make());
            parser.ValidateAsups(new[] { first, other }, NoProgress, null, CancellationToken.None);
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task Host_FetchesAsupsBySCPAndGathers()
        {
            // The device keeps its autosupport and the 13 rotated ones in /ddr/var/support.
            var fixtures = Directory.CreateTempSubdirectory("wellevex-device").FullName;
            var support = Directory.CreateDirectory(Path.Combine(fixtures, "files", "ddr", "var", "support")).FullName;
            File.WriteAllText(Path.Combine(support, "autosupport"), AsupText.Make(version: "OS 7.10.0.0-1"));
            for (var i = 1; i < 14; i++)
                File.WriteAllText(Path.Combine(support, "autosupport." + i), AsupText.Make());

            using (UseDevice(fixtures))
            {
                var files = await Gather(new JObject
                {
                    ["DataSource"] = "Host",
                    ["Host"] = Setting("GARTATRO_SSH_HOST"),
                    ["Username"] = Setting("GARTATRO_SSHDEV_USER"),
                    ["Password"] = Setting("GARTATRO_SSHDEV_PASSWORD")
                });

                Assert.Equal(14, files.Count);
                Assert.Equal("OS 7.10.0.0-1", (string)files["autosupport.json"]["GeneralInfo"]["Properties"]["VERSION"]);
                Assert.Equal("SN0000001", (string)files["autosupport.13.json"]["GeneralInfo"]["Properties"]["SYSTEM_SERIALNO"]);
            }
            Directory.Delete(fixtures, true);
        }

        /// <summary>
        /// Connects through the session, gathers into the SaveToFilesystem consumer, commits and
        /// returns the written JSON files by name.
        /// </summary>
        private static async Task<System.Collections.Generic.Dictionary<string, JObject>> Gather(JObject config)
        {
            var session = new CollectorSession(new MetaConfiguration());
            var adaptor = await session.MakeAssetConnection("WELLEVEX", config, new Progress<double>(), CancellationToken.None);
            var output = Directory.CreateTempSubdirectory("wellevex-output").FullName;
            var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);

            await adaptor.GatherAsync(consumer, NoProgress, CancellationToken.None);
            await consumer.CommitAsync(NoProgress, CancellationToken.None, default);

            var files = Directory.GetFiles(output, "*.json", SearchOption.AllDirectories)
                .Where(f => Path.GetFileName(f).StartsWith("autosupport"))
                .ToDictionary(Path.GetFileName, f => JObject.Parse(File.ReadAllText(f)));
            Directory.Delete(output, true);
            return files;
        }

        /// <summary>
        /// Points the SSH device stand-in at a fixture folder, holding the machine-wide lock that
        /// its setting needs until disposed.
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
