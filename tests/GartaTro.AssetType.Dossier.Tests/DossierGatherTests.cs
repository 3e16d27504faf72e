using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GartaTro.AssetType.Dossier.Config;
using GartaTro.AssetType.Dossier.Models;
using GartaTro.AssetType.Dossier.Orchestrator.Models;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.Dossier.Tests
{
    public class DossierGatherTests
    {
        // The session finds DOSSIER, whose gather walks the path (DossierConnector -> TargetPathManager -> TargetPath)
        // and hands dossier.xml to the Save to Dossier consumer. The walk reads through kernel32, so off Windows the
        // path ends in error with nothing counted (reported to OnPathsUpdate); the document for the path is written all the same.
        [Fact]
        public async Task Gather_WritesTheDossierOfTheConfiguredPathThroughSaveToDossier()
        {
            var dir = Directory.CreateTempSubdirectory("dossier").FullName;
            var file = Path.Combine(dir, "out", "collection.dossier");
            var session = new CollectorSession(null);
            var updates = new ConcurrentBag<DossierCallbackAction>();
            var adaptor = await session.MakeAssetConnectionAsync(new DossierConfig { Paths = new[] { new PathInfo { Path = dir } }, OnPathsUpdate = updates.Add });
            var consumer = await session.MakeManifestConsumer("SAVETODOSSIER", JObject.FromObject(new { Path = file }), CancellationToken.None);

            await adaptor.GatherAsync(consumer, new Progress<IProgressDetails>(), CancellationToken.None);
            await consumer.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None);

            var document = XDocument.Parse(Decrypt(File.ReadAllBytes(file)));
            Assert.Equal("ValdafenFDocumentType", document.Root.Name.LocalName);
            Assert.Equal("GartaTro.AssetType.Dossier", (string)document.Root.Element("CollectorInformation").Attribute("app"));
            var path = document.Root.Elements("Path").Single();
            Assert.Equal(dir, (string)path.Attribute("path"));
            Assert.Equal(16, path.Elements().Count(e => e.Name.LocalName == "BySize"));
            Assert.Equal(10, path.Elements().Count(e => e.Name.LocalName == "ByModified"));
            Assert.Contains(updates, u => u.Path == dir && u.Status == PathCollectionStatus.Error && u.StatusMessage == "Error");
        }

        private static string Decrypt(byte[] bytes)
        {
            var headerLength = Enumerable.Range(0, bytes.Length - 1).First(i => bytes[i] == '\n' && bytes[i + 1] == '\n') + 2;
            var payload = bytes[headerLength..];
            using var rsa = RSA.Create();
            rsa.ImportFromPem(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Fixtures", "dossier-private.pem")));
            using var aes = Aes.Create();
            aes.Key = rsa.Decrypt(payload[..256], RSAEncryptionPadding.OaepSHA1);
            var iv = rsa.Decrypt(payload[256..512], RSAEncryptionPadding.OaepSHA1);
            using var gzip = new GZipStream(new MemoryStream(aes.DecryptCbc(payload[512..], iv)), CompressionMode.Decompress);
            return new StreamReader(gzip).ReadToEnd();
        }
    }
}
