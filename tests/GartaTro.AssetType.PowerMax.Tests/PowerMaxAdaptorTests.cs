using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.PowerMax.Config;
using GartaTro.AssetType.PowerMax.Exceptions;
using GartaTro.AssetType.PowerMax.Helpers;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.PowerMax.Tests
{
    /// <summary>
    /// The session finds the POWERMAX asset type by its assembly and imports hand-made files: a
    /// system DB file, performance archives, an impl file and legacy performance files, gathered
    /// into the SaveToFilesystem consumer.
    /// </summary>
    public sealed class PowerMaxAdaptorTests : IDisposable
    {
        private const string Sid = "000197900123";
        private const string OtherSid = "000197900456";
        private static readonly IProgress<IProgressDetails> NoProgress = new Progress<IProgressDetails>();
        private readonly string _folder = Directory.CreateTempSubdirectory("powermax").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public async Task Config_GathersDbFileAndVersion()
        {
            var db = DbFile("SYMAPI_DB 10.4", $"SID {Sid} PowerMax 8500", $"SID {OtherSid}");
            var (adaptor, session) = await Connect(db, "07-2026_LOP01-420_SE104_Support");

            var info = await adaptor.QueryAsync<IPowerMaxSymApiDbParser>(null, NoProgress, CancellationToken.None);
            Assert.Equal(new[] { Sid, OtherSid }, info.SymIds.Select(s => s.Sid));
            Assert.Equal("PowerMax 8500", info.SymIds[0].ModelName);
            Assert.Equal("POWERMAX", adaptor.AssetTypeId);

            var files = await Gather(session, consumer => adaptor.GatherAsync(consumer, NoProgress, CancellationToken.None));

            Assert.Equal(File.ReadAllBytes(db), files["symapi_db.bin"]);
            var version = JObject.Parse(Encoding.UTF8.GetString(files["Version.json"]));
            Assert.Equal(Sid, (string)version["serialNumber"]);
            Assert.Equal("10.4", (string)version["version"]);
        }

        [Fact]
        public async Task Performance_GathersDcfFilesOfTheChosenSidWithinTheWindow()
        {
            var (adaptor, session) = await Connect(DbFile("SYMAPI_DB 9.2 VMax3Type", $"SID {Sid}", $"SID {OtherSid}"));
            Assert.Equal("VMax3Type", adaptor.AssetTypeId);
            // Inner zips of the chosen id from 1 to 5 and from 8 to 12 January, one of another id.
            var archive = Write("perf.zip", ZipOf(
                ($"{Sid}_202401010000_202401050000.zip", ZipOf(($"20240104_1200_{Sid}_a.dcf.gz", new byte[] { 1 }))),
                ($"{Sid}_202401080000_202401120000.zip", ZipOf(
                    ($"20240109_1200_{Sid}_a.dcf.gz", new byte[] { 2 }),
                    ($"20240111_0000_{Sid}_a.dcf.gz", new byte[] { 3 }),
                    ("notes.txt", new byte[] { 4 }))),
                ($"{OtherSid}_202401080000_202401120000.zip", ZipOf(($"20240111_0000_{OtherSid}_a.dcf.gz", new byte[] { 5 }))),
                ("readme.txt", new byte[] { 6 })));
            var impl = Write("array_impl.bin", Encoding.ASCII.GetBytes("IMPL000000 " + Sid));
            var options = new PowerMaxGatherOptions
            {
                SelectedSids = new[] { Sid },
                PerformanceFiles = new[] { archive },
                SelectedImplFile = impl,
                PerformanceDuration = TimeSpan.FromDays(2)
            };

            var files = await Gather(session, consumer => adaptor.GatherAsync(options, consumer, NoProgress, CancellationToken.None));

            // Only the chosen id's data of the last two days (from 10 January).
            Assert.Equal(new[] { $"20240111_0000_{Sid}_a.dcf.gz" }, files.Keys.Where(k => k.EndsWith(".gz")));
            Assert.Equal(new byte[] { 3 }, files[$"20240111_0000_{Sid}_a.dcf.gz"]);
            Assert.Equal(File.ReadAllBytes(impl), files["array_impl.bin"]);
            Assert.Equal(Sid, (string)JObject.Parse(Encoding.UTF8.GetString(files["Version.json"]))["serialNumber"]);

            // An archive without files of the chosen id is refused.
            options.SelectedSids = new[] { "000197900999" };
            var error = await Record.ExceptionAsync(() => Gather(session, consumer => adaptor.GatherAsync(options, consumer, NoProgress, CancellationToken.None)));
            Assert.IsType<PowerMaxPerformanceException>(error);
        }

        [Fact]
        public async Task ImplFileQuery_TellsWhetherTheFileNamesTheSid()
        {
            var (adaptor, _) = await Connect(DbFile("SYMAPI_DB 9.2", $"SID {Sid}"));
            var impl = Write("array_impl.bin", Encoding.ASCII.GetBytes("IMPL000000 array " + Sid));
            Task<bool> Query(string path, string sid) =>
                adaptor.QueryAsync<bool>(new PowerMaxImplFileOptions { ImplFilePath = path, SelectedSymId = sid }, NoProgress, CancellationToken.None);

            Assert.True(await Query(impl, Sid));
            Assert.False(await Query(impl, OtherSid));
            await Assert.ThrowsAsync<PowerMaxImplException>(() => Query(Write("array.bin", File.ReadAllBytes(impl)), Sid));
            await Assert.ThrowsAsync<PowerMaxImplException>(() => Query(Write("other_impl.bin", Encoding.ASCII.GetBytes("HEADER0000 " + Sid)), Sid));
        }

        [Fact]
        public async Task ImplFileQuery_FindsTheSidAcrossAReadBoundary()
        {
            var (adaptor, _) = await Connect(DbFile("SYMAPI_DB 9.2", $"SID {Sid}"));
            // After the 10-byte header the file is read 65535 bytes at a time; the id starts 5 bytes before the first boundary.
            var impl = Write("array_impl.bin", Encoding.ASCII.GetBytes("IMPL000000").Concat(new byte[65535 - 5]).Concat(Encoding.ASCII.GetBytes(Sid)).ToArray());

            Assert.True(await adaptor.QueryAsync<bool>(new PowerMaxImplFileOptions { ImplFilePath = impl, SelectedSymId = Sid }, NoProgress, CancellationToken.None));
        }

        [Fact]
        public async Task LegacyPerformanceQuery_FindsTheBinaryMarkerAfterAByteEqualToItsFirst()
        {
            var (adaptor, _) = await Connect(DbFile("SYMAPI_DB 8.4 VMAX_1_2", $"SID {Sid}"));
            var legacy = Directory.CreateDirectory(Path.Combine(_folder, "legacy")).FullName;
            // The marker starts with 9, and so does the byte before it.
            var btp = Write("legacy/c.btp", new byte[] { 9 }.Concat(new byte[] { 9, 0, 0, 0 }).Concat(Encoding.Unicode.GetBytes("Symmetrix"))
                .Concat(new byte[] { 12, 0, 0, 0 }).Concat(Encoding.Unicode.GetBytes(Sid)).ToArray());

            var result = await adaptor.QueryAsync<PowerMaxLegacyPerformanceInformation>(new PowerMaxLegacyPerformanceOptions
            {
                SelectedSymId = Sid,
                FilePaths = new List<string> { btp },
                FolderPath = legacy
            }, NoProgress, CancellationToken.None);

            Assert.Equal(new[] { btp }, result.FilePaths);
        }

        [Fact]
        public async Task LegacyPerformanceQuery_KeepsTheFilesOfTheSid()
        {
            var (adaptor, _) = await Connect(DbFile("SYMAPI_DB 8.4 VMAX_1_2", $"SID {Sid}"));
            var legacy = Directory.CreateDirectory(Path.Combine(_folder, "legacy")).FullName;
            var ttp = Write("legacy/a.ttp", Encoding.ASCII.GetBytes($"TTP <Symmetrix: {Sid}> 2024"));
            var otherTtp = Write("legacy/b.ttp", Encoding.ASCII.GetBytes($"TTP <Symmetrix: {OtherSid}> 2024"));
            // The binary form names the id in UTF-16 after a "Symmetrix" marker and a length.
            var btp = Write("legacy/c.btp", new byte[] { 1, 2 }.Concat(new byte[] { 9, 0, 0, 0 }).Concat(Encoding.Unicode.GetBytes("Symmetrix"))
                .Concat(new byte[] { 12, 0, 0, 0 }).Concat(Encoding.Unicode.GetBytes(Sid)).ToArray());
            var gz = Path.Combine(legacy, "d.ttp.gz");
            using (var gzip = new GZipStream(File.Create(gz), CompressionMode.Compress))
                gzip.Write(Encoding.ASCII.GetBytes($"TTP <Symmetrix: {Sid}>"));

            var result = await adaptor.QueryAsync<PowerMaxLegacyPerformanceInformation>(new PowerMaxLegacyPerformanceOptions
            {
                SelectedSymId = Sid,
                FilePaths = new List<string> { ttp, otherTtp, btp, gz },
                FolderPath = legacy
            }, NoProgress, CancellationToken.None);

            Assert.Equal(new[] { "a.ttp", "c.btp", "d.ttp" }, result.FilePaths.Select(Path.GetFileName).OrderBy(f => f));
        }

        [Theory]
        [InlineData("small")]
        [InlineData("header")]
        [InlineData("nosid")]
        [InlineData("se104")]
        public async Task Connect_RejectsFaultyDbFile(string fault)
        {
            var db = fault switch
            {
                "small" => Write("symapi_db.bin", Encoding.ASCII.GetBytes($"SYMAPI_DB 9.2\nSID {Sid}\n")),
                "header" => DbFile("DB 9.2", $"SID {Sid}"),
                "nosid" => DbFile("SYMAPI_DB 9.2"),
                _ => DbFile("SYMAPI_DB 10.4", $"SID {Sid}"),
            };

            var error = await Record.ExceptionAsync(() => Connect(db));

            while (error is AggregateException || error is TargetInvocationException)
                error = error.InnerException;
            Assert.IsType<PowerMaxParserException>(error);
        }

        private async Task<(IAssetAdaptor, CollectorSession)> Connect(string db, params string[] features)
        {
            var config = new MetaConfiguration();
            foreach (var feature in features)
                config.EnabledFeatures.Add(feature);
            var session = new CollectorSession(config);
            var adaptor = await session.MakeAssetConnection("POWERMAX", JObject.FromObject(new PowerMaxConfig { SymApiDbBinPath = db }), new Progress<double>(), CancellationToken.None);
            return (adaptor, session);
        }

        /// <summary>
        /// A system DB file: the given lines, then zeros up to the 100 KB the parser asks for.
        /// </summary>
        private string DbFile(params string[] lines)
        {
            var text = Encoding.ASCII.GetBytes(string.Join("\n", lines) + "\n");
            return Write("symapi_db.bin", text.Concat(new byte[100 * 1024 - text.Length]).ToArray());
        }

        private string Write(string name, byte[] content)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        private static byte[] ZipOf(params (string Name, byte[] Content)[] entries)
        {
            using var buffer = new MemoryStream();
            using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create))
                foreach (var (entryName, content) in entries)
                    using (var stream = zip.CreateEntry(entryName).Open())
                        stream.Write(content);
            return buffer.ToArray();
        }

        /// <summary>
        /// Gathers into the SaveToFilesystem consumer, commits and returns the written files by name.
        /// </summary>
        private static async Task<Dictionary<string, byte[]>> Gather(CollectorSession session, Func<IManifestConsumer, Task> gather)
        {
            var output = Directory.CreateTempSubdirectory("powermax-output").FullName;
            try
            {
                var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);
                await gather(consumer);
                await consumer.CommitAsync(NoProgress, CancellationToken.None, default);
                return Directory.GetFiles(output, "*", SearchOption.AllDirectories).ToDictionary(Path.GetFileName, File.ReadAllBytes);
            }
            finally
            {
                Directory.Delete(output, true);
            }
        }
    }
}
