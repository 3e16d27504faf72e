using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Next.Session;
using GartaTro.Collector.Siokit.Common.Models;
using GartaTro.Consumer.Uploader;
using Newtonsoft.Json.Linq;
using RestStandIn;
using Xunit;
using SiokitManifest = GartaTro.Collector.Siokit.Common.SiokitCommon.SiokitManifest;

namespace GartaTro.Consumer.Uploader.Tests
{
    public sealed class UploaderTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("upload-").FullName;
        private readonly RSA _rsa = RSA.Create(2048);

        public void Dispose()
        {
            _rsa.Dispose();
            Directory.Delete(_dir, true);
        }

        [Fact]
        public async Task CommitUploadsEveryEntryInFragmentsOfOneSession()
        {
            var fixtures = Fixtures("1.0");
            await using var server = await StandIn.StartAsync("--fixtures", fixtures, "--record", Path.Combine(_dir, "record"));

            var session = new CollectorSession(new MetaConfiguration(), new ConsoleLog(null));
            var consumer = await session.MakeManifestConsumerAsync(new UploaderConfig
            {
                BaseUrl = server.BaseAddress.ToString().TrimEnd('/'),
                CollectorId = "COLLECTOR-1",
                PrivateB64PemRsaKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(_rsa.ExportRSAPrivateKeyPem())),
                ProjectName = "Project",
                AssetType = "Test.1",
                BypassProxy = true,
            });
            var jsonText = "{\"hosts\":[" + string.Join(",", Enumerable.Range(0, 3000).Select(i => "\"host" + i + "\"")) + "]}";
            var json = new MemoryBlob(null, "inventory.json", EntryDataTypes.Json);
            await json.AddContent(jsonText);
            var zipBytes = RandomNumberGenerator.GetBytes(2500);
            var zip = new MemoryBlob(null, "raw.zip", EntryDataTypes.Zip);
            await zip.AddContent(zipBytes);
            await consumer.Add(json, CancellationToken.None);
            await consumer.Add(zip, CancellationToken.None);

            await consumer.CommitAsync(null, CancellationToken.None, default);

            var requests = Recorded();
            Assert.Equal("negotiateProtocol", requests.First().Api);
            var start = Json(requests.Single(r => r.Api == "startUploadSession").Text);
            Assert.Equal("COLLECTOR-1", (string)start["CollectorId"]);
            Assert.Equal("Test.1", (string)start["ProjectType"]);
            var signed = Encoding.UTF8.GetBytes("COLLECTOR-1\n" + (string)start["Timestamp"] + "\n1.0");
            Assert.True(_rsa.VerifyData(signed, Convert.FromBase64String((string)start["Signature"]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

            var files = Uploads(requests);
            Assert.Equal((int)start["NumberOfFiles"], files.Count);
            Assert.Contains("manifest.json.gz", files.Keys);
            Assert.Contains("hostinfo.json.gz", files.Keys);
            Assert.Equal(jsonText, Encoding.UTF8.GetString(Gunzip(files["inventory.json.gz"])));
            Assert.Equal(zipBytes, files["raw.zip"]);
            // 2500 bytes in fragments of at most 1000 bytes.
            Assert.Equal(new[] { 1000, 1000, 500 }, FragmentsOf(requests, "raw.zip"));
            Assert.Equal(0, (int)JObject.Parse(requests.Last().Text)["UploadStatus"]);
            Assert.Equal("endUploadSession", requests.Last().Api);
        }

        [Fact]
        public async Task UnsupportedProtocolEndsTheSessionWithError()
        {
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("2.0"), "--record", Path.Combine(_dir, "record"));

            var e = await Assert.ThrowsAsync<UploaderWebServiceException>(() => Upload(server, false, UploaderWebServiceOptions.DEFAULT));

            Assert.Contains("2.0", e.Message);
            var requests = Recorded();
            Assert.Equal(new[] { "negotiateProtocol", "endUploadSession" }, requests.Select(r => r.Api));
            Assert.Equal(2, (int)JObject.Parse(requests.Last().Text)["UploadStatus"]);
        }

        [Fact]
        public async Task UntrustedCertificateFailsAfterPausesUnlessErrorsAreIgnored()
        {
            await using var server = await StandIn.StartAsync("--fixtures", Fixtures("1.0"), "--https", "--ca", StandIn.UntrustedCa(Path.Combine(_dir, "ca")));
            var options = new UploaderWebServiceOptions
            {
                MAX_RETRIES_CONNECTING = 1,
                MAX_RETRIES_UPLOADING = 1,
                FIRST_PAUSE_IN_SECONDS_BETWEEN_RETRIES = 1,
                MAX_PAUSE_IN_SECONDS_BETWEEN_RETRIES = 1,
            };

            var watch = System.Diagnostics.Stopwatch.StartNew();
            await Assert.ThrowsAsync<UploaderWebServiceException>(() => Upload(server, false, options));
            // One pause of a second after the failed negotiation and one after the failed end of session.
            Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(1.9), watch.Elapsed.ToString());

            await Upload(server, true, options);
        }

        private async Task Upload(StandIn server, bool ignoreServerCertificateErrors, UploaderWebServiceOptions options)
        {
            var trace = new ConsoleLog(null);
            var session = new CollectorSession(new MetaConfiguration(), trace);
            var config = new UploaderConfig { BaseUrl = server.BaseAddress.ToString(), BypassProxy = true, IgnoreServerCertificateErrors = ignoreServerCertificateErrors };
            var manifest = new SiokitManifest(trace, session.ExecutionContext);
            manifest.SetAssetType("Test.1");
            manifest.AddStreamToManifest(new MemoryStream(Encoding.UTF8.GetBytes("data")), "data.txt", "TXT", CompressionOption.DoNotCompress);
            using var client = new UploaderServiceClient(config, trace);
            using var service = new UploaderWebService(trace, session.ExecutionContext, client, options);
            await service.UploadAsync("Project", "COLLECTOR-1", Convert.ToBase64String(Encoding.UTF8.GetBytes(_rsa.ExportRSAPrivateKeyPem())),
                manifest, default(PauseToken), CancellationToken.None);
        }

        // The service's answers: one session taking fragments of up to 1000 bytes, one FileId for every file.
        private string Fixtures(string protocol)
        {
            var post = Directory.CreateDirectory(Path.Combine(_dir, "fixtures", protocol, "POST")).FullName;
            File.WriteAllText(Path.Combine(post, "negotiateProtocol.json"), "{\"Server\":\"stand-in\",\"UseProtocol\":\"" + protocol + "\"}");
            File.WriteAllText(Path.Combine(post, "startUploadSession.json"), "{\"Session\":\"S-1\",\"FragmentMaxSize\":1000}");
            File.WriteAllText(Path.Combine(post, "prepareForFileUpload.json"), "{\"FileId\":\"F-1\"}");
            foreach (var api in new[] { "uploadFileFragment", "fileUploadComplete", "pauseSession", "endUploadSession" })
            {
                File.WriteAllText(Path.Combine(post, api + ".status"), "200");
            }
            return Path.GetDirectoryName(post);
        }

        private record Request(string Api, string Query, byte[] Body)
        {
            public string Text => Encoding.UTF8.GetString(Body);
        }

        private List<Request> Recorded()
        {
            var record = Path.Combine(_dir, "record");
            return File.ReadAllLines(Path.Combine(record, "requests.txt")).Select(line =>
            {
                var parts = line.Split(' ');
                var target = parts[2].TrimStart('/').Split('?');
                return new Request(target[0], target.Length > 1 ? target[1] : "", File.ReadAllBytes(Path.Combine(record, parts[0] + ".body")));
            }).ToList();
        }

        // Each prepared file with the bytes of the fragments sent for it, in order.
        private static Dictionary<string, byte[]> Uploads(List<Request> requests)
        {
            var files = new Dictionary<string, byte[]>();
            string current = null;
            JObject prepare = null;
            foreach (var request in requests)
            {
                if (request.Api == "prepareForFileUpload")
                {
                    prepare = JObject.Parse(request.Text);
                    current = (string)prepare["Filename"];
                    files[current] = new byte[0];
                }
                else if (request.Api == "uploadFileFragment")
                {
                    files[current] = files[current].Concat(request.Body).ToArray();
                }
                else if (request.Api == "fileUploadComplete")
                {
                    Assert.Equal((long)prepare["FileSize"], files[current].LongLength);
                    Assert.Equal((string)prepare["Integrity"], Convert.ToBase64String(SHA256.HashData(files[current])));
                }
            }
            return files;
        }

        private static int[] FragmentsOf(List<Request> requests, string filename)
        {
            var start = requests.FindIndex(r => r.Api == "prepareForFileUpload" && r.Text.Contains("\"" + filename + "\""));
            return requests.Skip(start + 1).TakeWhile(r => r.Api == "uploadFileFragment").Select(r => r.Body.Length).ToArray();
        }

        // Timestamps stay text, as sent.
        private static JObject Json(string text)
        {
            return JObject.Load(new Newtonsoft.Json.JsonTextReader(new StringReader(text)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None });
        }

        private static byte[] Gunzip(byte[] data)
        {
            using var output = new MemoryStream();
            using (var gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                gz.CopyTo(output);
            }
            return output.ToArray();
        }
    }
}
