using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using GartaTro.Consumer.SaveToZip.Config;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.SupportBundle.Tests
{
    // The bundle reads the working and temp folders, so its tests do not run beside each other.
    [Collection("folders")]
    public class SupportBundleTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("supportbundle").FullName;
        private readonly string _oldWorkingFolder = Directory.GetCurrentDirectory();
        private readonly string _oldTemp = Environment.GetEnvironmentVariable("TMPDIR");

        public SupportBundleTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "logs"));
            Directory.CreateDirectory(Path.Combine(_dir, "work"));
            Directory.CreateDirectory(Path.Combine(_dir, "tmp"));
            Directory.SetCurrentDirectory(Path.Combine(_dir, "work"));
            Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(_dir, "tmp"));
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_oldWorkingFolder);
            Environment.SetEnvironmentVariable("TMPDIR", _oldTemp);
            Directory.Delete(_dir, true);
        }

        private string File(string folder, string name, int size, int daysOld = 0)
        {
            var path = Path.Combine(_dir, folder, name);
            System.IO.File.WriteAllBytes(path, new byte[size]);
            System.IO.File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddDays(-daysOld));
            return path;
        }

        // As the Help tab does it: the session finds the asset type by its config, gathers into the
        // SaveToZip consumer, and commits the zip.
        private async Task<string[]> Bundle(SupportBundleConfig config)
        {
            var session = new CollectorSession(new MetaConfiguration(), new FileLog(JObject.FromObject(new { LogPath = Path.Combine(_dir, "logs"), LogPrefix = "collector" })));
            var collector = await session.MakeAssetConnectionAsync(config);
            var consumer = await session.MakeManifestConsumerAsync(new SaveToZipConfig());
            await collector.GatherAsync(consumer, null, CancellationToken.None);
            await consumer.CommitAsync(new SaveToZipCommitOptions { Path = _dir, ZipFileName = "bundle.zip" }, null, CancellationToken.None);
            using var zip = ZipFile.OpenRead(Path.Combine(_dir, "bundle.zip"));
            return zip.Entries.Select(e => e.FullName).ToArray();
        }

        [Fact]
        public async Task Bundle_ZipsRecentLogsTempSiokitAndWarningFiles()
        {
            File("logs", "collector_1.log", 10, daysOld: 1);
            File("logs", "collector_0.log", 10, daysOld: 30);
            File("tmp", "ManifestEntry.TempFile.1.tmp", 10);
            File("tmp", "other.tmp", 10);
            File("work", "site.siokit", 10);
            File("work", "Warnings_AWS_2024_01_01_00_00.json", 10);

            var entries = await Bundle(new SupportBundleConfig
            {
                CollectionTimespan = TimeSpan.FromDays(7), MaxTotalSize = 1000, MaxTotalLogsSize = 1000,
                MaxTotalTempFilesSize = 1000, MaxTotalSiokitsSize = 1000, MaxTotalWarnFileSize = 1000
            });

            Assert.Contains("Logs/collector_1.log", entries);
            Assert.Contains("Temp/ManifestEntry.TempFile.1.tmp", entries);
            Assert.Contains("Siokits/site.siokit", entries);
            Assert.Contains("Warnings/Warnings_AWS_2024_01_01_00_00.json", entries);
            // older than the time span, or not the collector's own temp file
            Assert.DoesNotContain("Logs/collector_0.log", entries);
            Assert.DoesNotContain("Temp/other.tmp", entries);
        }

        [Fact]
        public async Task Bundle_KeepsTheNewestFilesThatFitTheGroupAndTotalLimits()
        {
            File("logs", "newest.log", 60, daysOld: 1);
            File("logs", "middle.log", 50, daysOld: 2);
            File("logs", "oldest.log", 30, daysOld: 3);
            File("work", "big.siokit", 40);
            File("work", "small.siokit", 20, daysOld: 1);

            var entries = await Bundle(new SupportBundleConfig
            {
                CollectionTimespan = TimeSpan.FromDays(7), MaxTotalSize = 120, MaxTotalLogsSize = 100,
                MaxTotalTempFilesSize = 100, MaxTotalSiokitsSize = 100, MaxTotalWarnFileSize = 100
            });

            // logs: 60 fits, 50 passes the group limit of 100, 30 still fits; then only 20 of the
            // bundle's 120 bytes are left for the SIOKIT files
            Assert.Equal(new[] { "Logs/newest.log", "Logs/oldest.log", "Siokits/small.siokit" },
                entries.Where(e => e.StartsWith("Logs/") || e.StartsWith("Siokits/")).OrderBy(e => e).ToArray());
        }
    }
}
