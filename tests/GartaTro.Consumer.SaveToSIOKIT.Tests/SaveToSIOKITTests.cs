using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Orchestrator;
using GartaTro.Collector.Telemetry;
using Newtonsoft.Json.Linq;
using VALDAFEN.App.IoKitAnalysis;
using Xunit;

namespace GartaTro.Consumer.SaveToSIOKIT.Tests
{
    public class SaveToSIOKITTests
    {
        // The collector's meta file carries its id and the SIOKIT public key (Base64 of its PEM).
        private static string Script(string dir, string metaXml)
        {
            var meta = Path.Combine(dir, "meta.xml");
            File.WriteAllText(meta, "<ValdafenMetaTag><CollectorId>COLLECTOR-1</CollectorId>" + metaXml + "</ValdafenMetaTag>");
            return @"{
                'name': 'siokit',
                'config': { 'MetaFile': '" + meta + @"' },
                'consumers': [
                    { 'id': 'SaveToFilesystem', 'config': { 'Path': '" + Path.Combine(dir, "folder") + @"' } },
                    { 'id': 'SaveToSIOKIT', 'commitOptions': { 'Path': '" + Path.Combine(dir, "out") + @"', 'FileName': 'collection.siokit' } }
                ],
                'collect': [ {
                    'id': 'GENAI',
                    'config': { 'Host': '127.0.0.1', 'User': 'demo' },
                    'gather': [ { 'type': 'config' }, { 'type': 'configAndPerformance', 'options': { 'DurationInSeconds': 1 } } ]
                } ]
            }";
        }

        [Fact]
        public async Task CollectionScript_WritesAPackageTheUnpackerOpensBack_EachFileOnce()
        {
            var dir = Directory.CreateTempSubdirectory("savetosiokit").FullName;
            try
            {
                using var rsa = RSA.Create(2048);
                var keyFile = Path.Combine(dir, "collector.pem");
                File.WriteAllText(keyFile, rsa.ExportRSAPrivateKeyPem());
                var publicKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ExportSubjectPublicKeyInfoPem()));

                var collection = CollectorOrchestrator.MakeCollectionConfig(Script(dir, "<Iokit2Key>" + publicKey + "</Iokit2Key>"), null, null, new VoidTelemetryCollector());
                await collection.RunAsync(new Progress<IProgressDetails>(), CancellationToken.None);

                var unpacked = Directory.CreateDirectory(Path.Combine(dir, "unpacked")).FullName;
                var files = SiokitUnpacker.UnpackSiokitPackageFile(Path.Combine(dir, "out", "collection.siokit"), unpacked, keyFile, new ConsoleLog(null));

                // The unpacker writes each stored file gzipped, as it is kept in the package, and a
                // second file of the same name as NAME_2. The package is the second consumer: each
                // gathered file reaches it once.
                Assert.Contains(files, f => f.EndsWith("manifest.json.gz"));
                Assert.Contains(files, f => f.EndsWith("arrayperf.json.gz"));
                Assert.DoesNotContain(files, f => f.EndsWith("_2.gz"));
                using var hostList = new GZipStream(File.OpenRead(files.Single(f => f.EndsWith("hostlist.json.gz"))), CompressionMode.Decompress);
                Assert.Equal("hosts", (string)JObject.Parse(new StreamReader(hostList).ReadToEnd())["Name"]);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public async Task CollectorWithoutSiokitKey_FailsAndLeavesNoPackage()
        {
            var dir = Directory.CreateTempSubdirectory("savetosiokit").FullName;
            try
            {
                var collection = CollectorOrchestrator.MakeCollectionConfig(Script(dir, ""), null, null, new VoidTelemetryCollector());

                var ex = await Assert.ThrowsAnyAsync<Exception>(() => collection.RunAsync(new Progress<IProgressDetails>(), CancellationToken.None));
                Assert.Contains("Iokit2Key", ex.ToString());
                Assert.False(File.Exists(Path.Combine(dir, "out", "collection.siokit")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
