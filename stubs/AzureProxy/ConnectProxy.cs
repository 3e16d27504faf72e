// Stand-in for the network path to Azure (login.microsoftonline.com, management.azure.com): a small HTTP
// CONNECT proxy on 127.0.0.1 that tunnels every connection, whatever host it names, to one local port where
// stubs/RestStandIn answers over https with a certificate naming those hosts. A client reaches it through
// HTTPS_PROXY=http://127.0.0.1:PORT, so the code keeps its real endpoints. It reads nothing inside the tunnel.
// Tests start it in-process (ConnectProxy.Start); by hand: dotnet run --project stubs/AzureProxy -- --to PORT [--port N]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AzureProxy
{
    public sealed class ConnectProxy : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly int _targetPort;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public Uri Address { get; }

        private ConnectProxy(TcpListener listener, int targetPort)
        {
            _listener = listener;
            _targetPort = targetPort;
            Address = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
        }

        public static ConnectProxy Start(int targetPort, int port = 0)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var proxy = new ConnectProxy(listener, targetPort);
            _ = proxy.AcceptLoopAsync();
            return proxy;
        }

        private async Task AcceptLoopAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
                catch (Exception) { return; }
                _ = TunnelAsync(client);
            }
        }

        private async Task TunnelAsync(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream downstream = client.GetStream();
                    string head = await ReadHeadAsync(downstream);
                    string[] requestLine = head.Split("\r\n")[0].Split(' ');
                    if (requestLine.Length < 2 || requestLine[0] != "CONNECT")
                    {
                        await downstream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 405 Method Not Allowed\r\nContent-Length: 0\r\n\r\n"));
                        return;
                    }
                    using var target = new TcpClient();
                    await target.ConnectAsync(IPAddress.Loopback, _targetPort, _stop.Token);
                    Console.WriteLine("AzureProxy: CONNECT " + requestLine[1] + " -> 127.0.0.1:" + _targetPort);
                    await downstream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                    NetworkStream upstream = target.GetStream();
                    // Either side closing ends the tunnel.
                    await Task.WhenAny(upstream.CopyToAsync(downstream, _stop.Token), downstream.CopyToAsync(upstream, _stop.Token));
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is OperationCanceledException)
                {
                }
            }
        }

        // The request line and headers, up to the empty line (a CONNECT request has no body).
        private static async Task<string> ReadHeadAsync(NetworkStream stream)
        {
            var head = new StringBuilder();
            var one = new byte[1];
            while (!head.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
            {
                if (await stream.ReadAsync(one) == 0) break;
                head.Append((char)one[0]);
            }
            return head.ToString();
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
        }
    }
}
