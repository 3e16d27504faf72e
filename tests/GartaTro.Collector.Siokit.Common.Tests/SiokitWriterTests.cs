using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Next.Session;
using GartaTro.Collector.Siokit.Common.Implementation;
using GartaTro.Collector.Siokit.Common.SiokitCommon;
using VALDAFEN.App.IoKitAnalysis;
using Xunit;
using SiokitManifest = GartaTro.Collector.Siokit.Common.SiokitCommon.SiokitManifest;

namespace GartaTro.Collector.Siokit.Common.Tests
{
    public class SiokitWriterTests
    {
        [Fact]
        public async Task PackageOfGatheredEntriesUnpacksToTheSameFiles()
        {
            var dir = Directory.CreateTempSubdirectory("siokit-").FullName;
            try
            {
                using var rsa = RSA.Create(2048);
                var keyFile = Path.Combine(dir, "collector.pem");
                File.WriteAllText(keyFile, rsa.ExportRSAPrivateKeyPem());
                var publicKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ExportSubjectPublicKeyInfoPem()));

                var trace = new ConsoleLog(null);
                var session = new CollectorSession(new MetaConfiguration(), trace);
                var jsonText = "{\"hosts\":[" + string.Join(",", Enumerable.Range(0, 2000).Select(i => "\"host" + i + "\"")) + "]}";
                var json = new MemoryBlob(null, "inventory.json", EntryDataTypes.Json);
                await json.AddContent(jsonText);
                var zipBytes = RandomNumberGenerator.GetBytes(10000);
                var zip = new MemoryBlob(null, "raw.zip", EntryDataTypes.Zip);
                await zip.AddContent(zipBytes);

                var manifest = new SiokitManifest(trace, session.ExecutionContext);
                manifest.SetAssetType("Test.1");
                await manifest.AddManifestEntryToManifestAsync(json);
                await manifest.AddManifestEntryToManifestAsync(zip);
                await manifest.AddManifestEntryToManifestAsync(new MemoryBlob(null, "empty.txt", EntryDataTypes.Text));

                var package = Path.Combine(dir, "collection.siokit");
                using (var output = new FileStream(package, FileMode.Create, FileAccess.ReadWrite))
                {
                    await new SiokitWriter(trace, session.Feature).WriteToStreamAsync("COLLECTOR-1", publicKey, manifest, output);
                }

                var outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
                var files = SiokitUnpacker.UnpackSiokitPackageFile(package, outDir, keyFile, trace);

                // The empty entry is skipped; the compressible one is stored gzipped under ".gz".
                Assert.Equal(new[] { "inventory.json.gz", "raw.zip" }, files.Select(Path.GetFileName));
                using (var gz = new GZipStream(File.OpenRead(files[0]), CompressionMode.Decompress))
                using (var reader = new StreamReader(gz))
                {
                    Assert.Equal(jsonText, reader.ReadToEnd());
                }
                Assert.Equal(zipBytes, File.ReadAllBytes(files[1]));

                var packageText = Encoding.Latin1.GetString(File.ReadAllBytes(package));
                Assert.StartsWith("VALDAFEN IOKIT PACKAGE File 2.21\nHMAC256: ", packageText);
                Assert.Contains("\nKeyID: COLLECTOR-1\n", packageText);
                // Stored bytes are encrypted: the raw entry's bytes do not appear in the package.
                Assert.DoesNotContain(Encoding.Latin1.GetString(zipBytes, 0, 32), packageText);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
