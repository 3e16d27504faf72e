using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.Runtime.Signing;

namespace GartaTro.AssetType.AWS.Tests
{
    /// <summary>
    /// Starts the AWS stand-in (stubs/moto/moto_server.py) on a free 127.0.0.1 port, and sends it signed
    /// requests in us-east-1, as the AWS API expects them, to seed it.
    /// </summary>
    public sealed class MotoServer : IDisposable
    {
        private readonly Process _process;

        /// <param name="unauthenticatedActions">When set, the stand-in checks access keys against its
        /// IAM users once this many requests have been served.</param>
        public MotoServer(int? unauthenticatedActions = null)
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "moto", "moto_server.py")))
                root = Path.GetDirectoryName(root) ?? throw new InvalidOperationException("stubs/moto not found");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var start = new ProcessStartInfo("python3", $"\"{Path.Combine(root, "stubs", "moto", "moto_server.py")}\" -H 127.0.0.1 -p {port}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            if (unauthenticatedActions != null)
                start.Environment["INITIAL_NO_AUTH_ACTION_COUNT"] = unauthenticatedActions.ToString();
            _process = Process.Start(start);
            _process.OutputDataReceived += (_, _) => { };
            _process.ErrorDataReceived += (_, _) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            Endpoint = $"http://127.0.0.1:{port}";
            for (var wait = Stopwatch.StartNew(); ; Thread.Sleep(200))
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    break;
                }
                catch (SocketException) when (wait.Elapsed < TimeSpan.FromSeconds(60) && !_process.HasExited)
                {
                }
            }
        }

        public string Endpoint { get; }

        public Task<string> QueryAsync(string service, string version, string action, params (string Name, string Value)[] parameters)
        {
            var form = new List<KeyValuePair<string, string>> { new("Action", action), new("Version", version) };
            foreach (var (name, value) in parameters) form.Add(new(name, value));
            return SendAsync(service, HttpMethod.Post, "/", new FormUrlEncodedContent(form));
        }

        public Task<string> JsonAsync(string service, string target, string json)
        {
            var content = new StringContent(json, Encoding.UTF8, "application/x-amz-json-1.1");
            return SendAsync(service, HttpMethod.Post, "/", content, target: target);
        }

        public async Task<string> SendAsync(string service, HttpMethod method, string path, HttpContent content, string target = null, string glacierVersion = null)
        {
            using var http = new HttpClient(new SigV4SigningHandler(new BasicAWSCredentials("AKIASEED", "seed"), RegionEndpoint.USEast1, service, new HttpClientHandler()));
            using var request = new HttpRequestMessage(method, Endpoint + path) { Content = content };
            if (target != null) request.Headers.Add("X-Amz-Target", target);
            if (glacierVersion != null) request.Headers.Add("x-amz-glacier-version", glacierVersion);
            using var response = await http.SendAsync(request);
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException($"{service} {method} {path}: {(int)response.StatusCode} {body}");
            return body;
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            _process.Dispose();
        }
    }
}
