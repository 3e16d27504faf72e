using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Orchestrator;
using GartaTro.Collector.Next.Session;
using GartaTro.Collector.Telemetry;
using GartaTro.Consumer.SaveToZip.Config;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.Consumer.SaveToZip.ConsumerType.Tests
{
    public class SaveToZipTests
    {
        [Fact]
        public async Task CollectionScript_WritesGatheredEntriesIntoTheZipAtPathAndName()
        {
            var folder = Directory.CreateTempSubdirectory("savetozip").FullName;
            // An older file of the same name is replaced.
            File.WriteAllText(Path.Combine(folder, "bundle.zip"), "old");
            // The SSH stand-in's settings (.ci/env.sh) fill the script's placeholders.
            var script = @"{
                'name': 'zip',
                'collect': [ {
                    'id': 'SSH',
                    'config': { 'Host': '!{GARTATRO_SSH_HOST}', 'Port': !{GARTATRO_SSH_PORT}, 'SshUsername': '!{GARTATRO_SSH_USER}',
                                'SshPassword': '!{GARTATRO_SSH_PASSWORD}', 'ElevationMethod': 'none' },
                    'gather': [ { 'type': 'config' } ],
                    'consumers': [ { 'id': 'GartaTro.Consumer.SaveToZip', 'commitOptions': { 'Path': '" + folder + @"', 'ZipFileName': 'bundle.zip' } } ]
                } ]
            }";

            var collection = CollectorOrchestrator.MakeCollectionConfig(script, null, null, new VoidTelemetryCollector());
            await collection.RunAsync(new Progress<IProgressDetails>(), CancellationToken.None);

            using var zip = ZipFile.OpenRead(Path.Combine(folder, "bundle.zip"));
            Assert.Contains("hostinfo.json", zip.Entries.Select(e => e.FullName));
            var targetInfo = zip.GetEntry("Collection/TargetInfo.json");
            Assert.Equal("Linux", (string)JObject.Parse(new StreamReader(targetInfo.Open()).ReadToEnd())["OperatingSystem"]);
        }

        [Fact]
        public async Task ConsumerType_RejectsAnotherConfigType()
        {
            var zipType = new SaveToZip(new CollectorSession(null));

            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => zipType.MakeAsync("zip.zip", new Progress<IProgressDetails>(), CancellationToken.None));
            Assert.Equal("Invalid configuration object of type System.String", ex.Message);
            Assert.NotNull(await zipType.MakeAsync(new SaveToZipConfig(), new Progress<IProgressDetails>(), CancellationToken.None));
        }
    }
}
