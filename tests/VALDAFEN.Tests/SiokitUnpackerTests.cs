using System;
using System.IO;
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
using SiokitManifest = GartaTro.Collector.Siokit.Common.SiokitCommon.SiokitManifest;

namespace VALDAFEN.Tests
{
    public class SiokitUnpackerTests
    {
        [Fact]
        public async Task WrongKeyOrTamperedPackageIsRejected()
        {
            var dir = Directory.CreateTempSubdirectory("unpack-").FullName;
            try
            {
                using var rsa = RSA.Create(2048);
                using var otherRsa = RSA.Create(2048);
                var keyFile = Path.Combine(dir, "collector.pem");
                var otherKeyFile = Path.Combine(dir, "other.pem");
                File.WriteAllText(keyFile, rsa.ExportRSAPrivateKeyPem());
                File.WriteAllText(otherKeyFile, otherRsa.ExportRSAPrivateKeyPem());

                var trace = new ConsoleLog(null);
                var session = new CollectorSession(new MetaConfiguration(), trace);
                var manifest = new SiokitManifest(trace, session.ExecutionContext);
                manifest.SetAssetType("Test.1");
                manifest.AddStreamToManifest(new MemoryStream(RandomNumberGenerator.GetBytes(10000)), "data.bin", "BIN", CompressionOption.DoNotCompress);
                var package = Path.Combine(dir, "collection.siokit");
                using (var output = new FileStream(package, FileMode.Create, FileAccess.ReadWrite))
                {
                    await new SiokitWriter(trace, session.Feature).WriteToStreamAsync("COLLECTOR-1",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ExportSubjectPublicKeyInfoPem())), manifest, output);
                }
                var bytes = File.ReadAllBytes(package);
                var payloadStart = Encoding.Latin1.GetString(bytes).IndexOf("\n\n", StringComparison.Ordinal) + 2;

                string[] Unpack(byte[] content, string key)
                {
                    File.WriteAllBytes(package, content);
                    return SiokitUnpacker.UnpackSiokitPackageFile(package, Directory.CreateDirectory(Path.Combine(dir, Path.GetRandomFileName())).FullName, key, trace);
                }

                Assert.ThrowsAny<Exception>(() => Unpack(bytes, otherKeyFile));

                // A changed byte in the encrypted manifest fails the package HMAC.
                var manifestChanged = (byte[])bytes.Clone();
                manifestChanged[payloadStart + 256 + 16 + 3] ^= 1;
                Assert.Contains("HMAC", Assert.Throws<IokitReaderException>(() => Unpack(manifestChanged, keyFile)).Message);

                // A changed byte in a stored file fails that file's HMAC.
                var fileChanged = (byte[])bytes.Clone();
                fileChanged[bytes.Length - 5000] ^= 1;
                Assert.Contains("HMAC", Assert.Throws<IokitReaderException>(() => Unpack(fileChanged, keyFile)).Message);

                Assert.Single(Unpack(bytes, keyFile));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
