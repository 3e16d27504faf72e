using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.Collector.Common.Tests
{
    public class CommonTests
    {
        private class SyncProgress : IProgress<IProgressDetails>
        {
            public readonly List<IProgressDetails> Reports = new List<IProgressDetails>();
            public void Report(IProgressDetails value) => Reports.Add(value);
        }

        private static string ReadShared(string file)
        {
            using var s = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(s).ReadToEnd();
        }

        [Fact]
        public async Task FileLog_RollsOverToNewFilesAtMaxSize_KeepingEveryLineInOrder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "filelog-" + Guid.NewGuid());
            using var log = new FileLog(new JObject { ["LogPath"] = dir, ["LogPrefix"] = "test", ["LogMaxFileSize"] = 300, ["MinLogLevel"] = "Info" });
            log.Debug("below the minimum level");
            for (var i = 0; i < 20; i++)
                log.Info($"line {i:00} " + new string('x', 40));

            string[] files = null;
            var text = "";
            for (var wait = 0; wait < 100 && !text.Contains("line 19"); wait++)
            {
                await Task.Delay(50);
                files = log.LogFiles;
                text = string.Concat(files.Select(ReadShared));
            }

            Assert.True(files.Length > 1, string.Join(",", files.Select(f => new FileInfo(f).Length)));
            Assert.All(files, f => Assert.StartsWith(Path.Combine(dir, "test_"), f));
            // Every file but the last reached the limit before the next was started.
            Assert.All(files.Take(files.Length - 1), f => Assert.True(new FileInfo(f).Length >= 300));
            var lines = text.Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(Enumerable.Range(0, 20).Select(i => $"line {i:00} "), lines.Select(l => l.Substring(l.IndexOf("line "), 8)));
            Assert.DoesNotContain("below the minimum level", text);
        }

        [Fact]
        public void StepProgressHandler_ScalesInnerProgressIntoItsStepAndPrefixesTheStepMessage()
        {
            var sink = new SyncProgress();
            var handler = new StepProgressHandler(sink, 2);

            handler.NextStepProgress("Hosts").Report(new ProgressDetails("page 1", 50));
            // Inner progress arrives through Progress<T>, i.e. on the thread pool.
            SpinWait.SpinUntil(() => sink.Reports.Count == 2, 5000);
            handler.NextStep("Volumes");
            handler.Complete("Done");

            Assert.Equal(new[] { "Hosts", "Hosts: page 1", "Volumes", "Done" }, sink.Reports.Select(r => r.Message));
            Assert.Equal(new[] { 0.0, 25.0, 50.0, 100.0 }, sink.Reports.Select(r => Math.Round(r.ProgressPercentage, 1)));
        }

        [Fact]
        public async Task HttpHandler_GetsAndPostsOverHttp()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var served = Task.Run(async () =>
            {
                for (var i = 0; i < 2; i++)
                {
                    var ctx = await listener.GetContextAsync();
                    var body = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
                    var answer = Encoding.UTF8.GetBytes($"{ctx.Request.HttpMethod} {ctx.Request.Url.AbsolutePath} {body}");
                    ctx.Response.StatusCode = 201;
                    await ctx.Response.OutputStream.WriteAsync(answer);
                    ctx.Response.Close();
                }
            });

            var handler = new HttpHandler();
            Assert.Equal("GET /a ", await handler.GetStringAsync($"http://127.0.0.1:{port}/a"));
            var post = await handler.PostVerboseAsync($"http://127.0.0.1:{port}/b", new System.Net.Http.StringContent("x=1"));
            Assert.Equal((201, "POST /b x=1"), (post.StatusCode, post.ContentString));
            await served;
        }

        [Fact]
        public async Task Encryption_RoundTripsObjectsOnlyWithTheSameKey()
        {
            SecureString Key(string s) { var k = new SecureString(); foreach (var c in s) k.AppendChar(c); return k; }
            var file = Path.Combine(Path.GetTempPath(), "enc-" + Guid.NewGuid());

            await Encryption.UpdateEncryptedObject<Dictionary<string, string>>(Key("k1"), file, (ref Dictionary<string, string> data) =>
            {
                data ??= new Dictionary<string, string>();
                data["a"] = "secret";
                return Task.CompletedTask;
            });

            Assert.DoesNotContain("secret", Encoding.UTF8.GetString(File.ReadAllBytes(file)));
            Assert.Equal("secret", (await Encryption.LoadObject<Dictionary<string, string>>(Key("k1"), file))["a"]);
            await Assert.ThrowsAnyAsync<System.Security.Cryptography.CryptographicException>(() => Encryption.LoadObject<Dictionary<string, string>>(Key("k2"), file));
            Assert.Null(await Encryption.LoadObject<Dictionary<string, string>>(Key("k1"), file + ".missing"));
        }
    }
}
