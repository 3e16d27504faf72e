using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using GartaTro.Collector.Siokit.Common.Implementation;
using GartaTro.Collector.Siokit.Common.Models;
using VALDAFEN.App.IoKitAnalysis;
using Xunit;

namespace VALDAFEN.Tests
{
    public class IokitReaderTests
    {
        [Fact]
        public async Task PackageFileLeftPartlyReadOrCopiedDoesNotEatTheNextFile()
        {
            using var rsa = RSA.Create(2048);
            var trace = new ConsoleLog(null);
            var session = new CollectorSession(new MetaConfiguration(), trace);
            var first = RandomNumberGenerator.GetBytes(10000);
            var second = RandomNumberGenerator.GetBytes(5000);
            var third = RandomNumberGenerator.GetBytes(3000);
            var manifest = new GartaTro.Collector.Siokit.Common.SiokitCommon.SiokitManifest(trace, session.ExecutionContext);
            manifest.SetAssetType("Test.1");
            manifest.AddStreamToManifest(new MemoryStream(first), "first.bin", "BIN", CompressionOption.DoNotCompress);
            manifest.AddStreamToManifest(new MemoryStream(second), "second.bin", "BIN", CompressionOption.DoNotCompress);
            manifest.AddStreamToManifest(new MemoryStream(third), "third.bin", "BIN", CompressionOption.DoNotCompress);
            var package = new MemoryStream();
            await new SiokitWriter(trace, session.Feature).WriteToStreamAsync("COLLECTOR-1",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ExportSubjectPublicKeyInfoPem())), manifest, package);
            package.Position = 0;

            // The callback reads only the start of the first file and says it did not finish it;
            // it copies the others whole.
            var callback = new Callback { Key = rsa.ExportRSAPrivateKeyPem() };
            new IokitReader(trace, callback, package).Parse();

            Assert.Equal(new[] { second, third }, callback.Files);
        }

        [Fact]
        public void Iokit1HeaderWithSpacesAroundEqualsAndAStrayByteInThePayloadIsReadWhole()
        {
            var payload = new MemoryStream();
            using (var zlib = new ZLibStream(payload, CompressionLevel.Optimal, true))
            {
                // 0x92 is an apostrophe of another code page, a lone continuation byte in UTF-8.
                zlib.Write(Encoding.Latin1.GetBytes("<host name=\"O\u0092Brien\"/>\n<host name=\"b\"/>\n"));
            }
            var header = "<?xml version = \"1.0\" ?>\n<plog version=\"1.5\" collector=\"c\" collectorVersion=\"1\" localStart=\"0\" localEnd=\"0\">\0";
            var file = new MemoryStream(Encoding.ASCII.GetBytes(header).Concat(payload.ToArray()).ToArray());

            var callback = new Callback();
            new IokitReader(new ConsoleLog(null), callback, file).Parse();

            Assert.Equal(new[] { "O\uFFFDBrien", "b" }, callback.Names);
        }

        private class Callback : IIokitReaderCallback
        {
            public string Key;
            public readonly List<byte[]> Files = new List<byte[]>();
            public readonly List<string> Names = new List<string>();

            public bool OnValidateCollectorId(string collectorId, out string privateRsaKey)
            {
                privateRsaKey = Key;
                return true;
            }

            public void OnIokitPlogHeaderV1(string collector, string collectorVersion, short iokitMinorVersion, PlogHeaderInfo plogHeaderInfo) { }

            public void OnIokitPlogHeaderV2(string collector, string collectorVersion, short iokitMinorVersion, string collectorId, PlogHeaderInfo plogHeaderInfo) { }

            public void OnParseXml(Utf8Reader utf8Reader, PlogHeaderInfo plogHeaderInfo)
            {
                Names.Add(XmlElement.ReadFrom(utf8Reader).GetAttribute("name").Value);
                Names.Add(XmlElement.ReadFrom(utf8Reader).GetAttribute("name").Value);
            }

            public void OnParseComplete(DateTime endUtcTime) { }

            public void OnSiokitPackage(SiokitManifest manifest, string collectorId, long packageSizeBytes, out object cookie)
            {
                cookie = null;
            }

            public void OnPackageFile(object cookie, string collectorId, ManifestFileStream stream, long packageSizeBytes, out bool didReadTheFile)
            {
                if (stream.File.fileName == "first.bin")
                {
                    stream.Read(new byte[100], 0, 100);
                    didReadTheFile = false;
                    return;
                }
                var copy = new MemoryStream();
                stream.CopyToAsync(copy).Wait();
                Files.Add(copy.ToArray());
                didReadTheFile = true;
            }

            public void OnPackageFileComplete(object cookie, SiokitManifest manifest, string collectorId) { }
        }
    }
}
