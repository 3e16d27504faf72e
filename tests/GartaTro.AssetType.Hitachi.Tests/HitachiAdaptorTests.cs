using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Hitachi.Config;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.Hitachi.Tests
{
    /// <summary>
    /// As the Hitachi folder screen does it: a typed HitachiConfig through the session, the query
    /// for the valid files, then the config gather into the SaveToFilesystem consumer.
    /// </summary>
    public class HitachiAdaptorTests
    {
        [Fact]
        public async Task Config_FromExportFolder_CopiesTheValidFiles()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hitachi-" + Guid.NewGuid().ToString("N"))).FullName;
            var export = Directory.CreateDirectory(Path.Combine(dir, "export")).FullName;
            File.WriteAllText(Path.Combine(export, "AllConf.csv"), "Serial,Model\n410001,VSP");
            File.WriteAllText(Path.Combine(export, "config.tgz"), "tgz");
            File.WriteAllText(Path.Combine(export, "readme.txt"), "not an export");
            var perf = Directory.CreateDirectory(Path.Combine(export, "0001_LDEVEachOfCU_dat")).FullName;
            File.WriteAllText(Path.Combine(perf, "LDEV_IOPS.csv"), "Time,IOPS\n0,10");
            var session = new CollectorSession(new MetaConfiguration());

            var withoutPerformance = await (await session.MakeAssetConnectionAsync(new HitachiConfig { TargetFolderPath = export }))
                .QueryAsync<HitachiInformation>(null, CancellationToken.None);
            var adaptor = await session.MakeAssetConnectionAsync(new HitachiConfig { TargetFolderPath = export, IsWithPerformance = true });
            var info = await adaptor.QueryAsync<HitachiInformation>(null, CancellationToken.None);
            var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = Path.Combine(dir, "out") }), CancellationToken.None);
            await consumer.Add(await adaptor.Gather("config", null, null, CancellationToken.None), CancellationToken.None);
            await consumer.CommitAsync(null, CancellationToken.None);

            Assert.Equal(new[] { "AllConf.csv", "config.tgz" }, withoutPerformance.ValidFiles.Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(new[] { "AllConf.csv", "LDEV_IOPS.csv", "config.tgz" }, info.ValidFiles.Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            var folder = Path.Combine(Directory.GetDirectories(Path.Combine(dir, "out")).Single(), "Collection");
            Assert.Equal("Serial,Model\n410001,VSP", File.ReadAllText(Path.Combine(folder, "AllConf.csv")));
            Assert.True(File.Exists(Path.Combine(folder, "config.tgz")));
            Assert.Equal("Time,IOPS\n0,10", File.ReadAllText(Path.Combine(folder, "0001_LDEVEachOfCU_dat", "LDEV_IOPS.csv")));
            Assert.False(File.Exists(Path.Combine(folder, "readme.txt")));
            Directory.Delete(dir, true);
        }
    }
}
