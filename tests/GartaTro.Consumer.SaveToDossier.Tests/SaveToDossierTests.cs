using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Next.Session;
using GartaTro.Consumer.SaveToDossier.Config;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.Consumer.SaveToDossier.Tests
{
    public class SaveToDossierTests
    {
        private const string DossierXml = "<dossier><path name=\"/data\" files=\"3\" bytes=\"4096\" /></dossier>";

        // The XML entry is the one the DOSSIER asset type gathers (dossier.xml); that asset type walks Windows
        // file systems, so the test hands the consumer its entry as the adaptor would.
        [Fact]
        public async Task Commit_WritesTheXmlEntryAsAnEncryptedDossierFile()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("savetodossier").FullName, "out", "collection.dossier");
            var session = new CollectorSession(null);
            var consumer = await session.MakeManifestConsumer("SAVETODOSSIER", JObject.FromObject(new SaveToDossierConfig { Path = file }), CancellationToken.None);
            var entry = new MemoryBlob(null, "dossier.xml", EntryDataTypes.Xml);
            await entry.AddContent(Encoding.UTF8.GetBytes(DossierXml));
            await consumer.Add(entry, CancellationToken.None);

            await consumer.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);

            var bytes = File.ReadAllBytes(file);
            var headerLength = Enumerable.Range(0, bytes.Length - 1).First(i => bytes[i] == '\n' && bytes[i + 1] == '\n') + 2;
            var header = Encoding.UTF8.GetString(bytes, 0, headerLength);
            var payload = bytes[headerLength..];
            Assert.StartsWith("VALDAFEN-F\nFormatVersion: 1.0\nKey ID: ", header);
            Assert.Contains("SHA256 of payload: " + Convert.ToBase64String(SHA256.HashData(payload)) + "\n", header);

            using var rsa = RSA.Create();
            rsa.ImportFromPem(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Fixtures", "dossier-private.pem")));
            using var aes = Aes.Create();
            aes.Key = rsa.Decrypt(payload[..256], RSAEncryptionPadding.OaepSHA1);
            var iv = rsa.Decrypt(payload[256..512], RSAEncryptionPadding.OaepSHA1);
            using var gzip = new GZipStream(new MemoryStream(aes.DecryptCbc(payload[512..], iv)), CompressionMode.Decompress);
            Assert.Equal(DossierXml, new StreamReader(gzip).ReadToEnd());
        }

        [Fact]
        public async Task ConsumerType_RejectsAnotherConfigType()
        {
            var dossierType = new SaveToDossier(new CollectorSession(null));

            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => dossierType.MakeAsync("out.dossier", new Progress<IProgressDetails>(), CancellationToken.None));
            Assert.Equal("Invalid configuration object of type System.String", ex.Message);
        }
    }
}
